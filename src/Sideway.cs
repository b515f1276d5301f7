/*
 * Holds a corridor's forward and reversed box colliders and its wall orientation, which defaults
 * to Both and is exposed read-only.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public class Sideway : ScriptableComponentWithEditor
    {
        [SerializeField]
        private BoxCollider _forward;
        [SerializeField]
        private BoxCollider _reversed;

        [SerializeField]
        private SidewayWallOrientation _wallOrientation = SidewayWallOrientation.Both;

        
        public SidewayWallOrientation wallOrientation { get { return _wallOrientation; } }
    }
}

/*
 * While enabled, turns the character each LateUpdate to the main camera's yaw with zero pitch and
 * roll; forceRotationSameWithCamera toggles this by enabling the component.
 */
namespace Z
{
    using UnityEngine;

    public class GirlRotationController : MonoBehaviour
    {
        public bool forceRotationSameWithCamera
        {
            set
            {
                this.enabled = value;
            }
        }

        private void LateUpdate()
        {
            this.transform.rotation = Quaternion.Euler(0, Camera.main.transform.eulerAngles.y, 0);
        }
    }
}

/*
 * Lets the colour tween drive a FilmLensFlare: current reads and writes the flare's color, and the
 * component is looked up once and then cached.
 */
using CydaLin.Tween;
using UnityEngine;

namespace Z
{
[RequireComponent(typeof(FilmLensFlare))]
public class TweenLensFlareColor : TweenColor
{
    private FilmLensFlare _lensFlare;

    public FilmLensFlare lensFlare
    {
        get
        {
            if (!_lensFlare) _lensFlare = GetComponent<FilmLensFlare>();
            return _lensFlare;
        }
    }

    public override Color current
    {
        get => lensFlare.color;
        set => lensFlare.color = value;
    }
}
}

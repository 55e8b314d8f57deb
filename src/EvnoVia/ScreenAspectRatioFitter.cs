/*
 * Every frame, sets the fitter's aspect ratio to screen width over height before the base update
 * applies it.
 */
using UnityEngine;

namespace EvnoVia
{
    public class ScreenAspectRatioFitter : UnityEngine.UI.AspectRatioFitter
    {
        protected override void Update()
        {
            aspectRatio = (float)Screen.width / (float)Screen.height;
            base.Update();
        }
    }
}

using UnityEngine;

namespace EvnoVia
{
    /// <summary>
    /// The candle's panel of FireflyButtons, which recall the fireflies already met. It shows
    /// itself when its object is activated.
    /// </summary>
    public class FireflyPanel : ClosablePanel
    {
        private void OnEnable()
        {
            Show();
        }
    }
}

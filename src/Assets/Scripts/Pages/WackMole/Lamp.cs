/*
 * Lamp that records its on state in IsOn and shows or hides its Light sprite to match; Index sets
 * the switch-off order used by LampsTimer.
 */
using UnityEngine;

namespace Assets.Scripts.Pages.WackMole
{
    public class Lamp : MonoBehaviour
    {
        public UISprite Light;
        public bool IsOn;
        public int Index;

        public void On()
        {
            IsOn = true;
            Light.gameObject.SetActive(true);
        }

        public void Off()
        {
            IsOn = false;
            Light.gameObject.SetActive(false);
        }
    }
}

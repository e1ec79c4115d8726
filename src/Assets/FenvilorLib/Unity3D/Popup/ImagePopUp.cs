/*
 * Fills an image pop-up: sets the picture, sizes it to the screen less a margin, and shows yes
 * alone, adds cancel from two buttons and later from three.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup
{
    /// <summary> A picture with up to three buttons: yes, later and cancel. </summary>
    public class ImagePopUp : PopUpBase
    {
        public UITexture Image;
        public GameObject YesButton;
        public GameObject LaterButton;
        public GameObject CancelButton;
        public float MarginPercent;

        public void Init(Texture2D image, int buttonsCount)
        {
            Image.mainTexture = image;
            // The margin is taken on both sides: a MarginPercent of 10 on a 1000-pixel screen
            // gives 1000 × (1 − 0.2) = 800.
            Image.width = (int)(Screen.width * (1 - MarginPercent / 50));
            Image.height = (int)(Screen.height * (1 - MarginPercent / 50));
            YesButton.SetActive(true);
            CancelButton.SetActive(buttonsCount >= 2);
            LaterButton.SetActive(buttonsCount >= 3);
        }
    }
}

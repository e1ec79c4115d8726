/*
 * Two-object prize overlay: Start hides it, Show displays it, and a click on the background hides
 * it again, with OnHide called on every hide.
 */
using System;
using Assets.FenvilorLib.Unity3D.Pages;
using UnityEngine;

namespace Assets.Scripts
{
    public class Prize : MonoBehaviour
    {
        public GameObject Background;
        public GameObject Foreground;
        public Action OnHide; 

        // Use this for initialization
        void Start()
        {
            // Hide also runs at startup, so OnHide fires then if it is already assigned.
            Hide();
            Background.AddComponent<UIButtonSimple>().Click += (sender, args) => Hide();
        }

        public void Show()
        {
            Background.SetActive(true);
            Foreground.SetActive(true);
        }

        public void Hide()
        {
            Background.SetActive(false);
            Foreground.SetActive(false);

            if (OnHide != null)
            {
                OnHide();
            }
        }
    }
}

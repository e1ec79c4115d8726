/*
 * Base behaviour for pages: the page on top of the stack turns an Escape press into GoBack when
 * ApplicationBase.Current allows it, and the navigation hooks are empty virtuals for subclasses.
 * Pop-ups are instantiated as children of the page and appended to PopUps.
 */
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Pages
{
    /// <summary> A page of the navigation stack; it hosts the pop-ups opened over it. </summary>
    public class PageBase : MonoBehaviour
    {
        /// <summary>
        /// Oldest first; NavigationController closes from the end, so pop-ups close in reverse
        /// order of opening.
        /// </summary>
        internal readonly List<PopUpBase> PopUps = new List<PopUpBase>();

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
            // Only the active page reacts, so one key press goes back one step.
            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape) && ApplicationBase.Current.BackNavigationByEscape
                && ApplicationBase.NavigationController.ActivPage() == this)
            {
                ApplicationBase.NavigationController.GoBack();
            }
        }

        public virtual void OnNavigatedTo(object arg)
        {
        }

        public virtual void OnNavigatedToCompleted()
        {
        }

        public virtual void OnNavigatedFrom()
        {
        }

        public virtual void OnNavigatedFromCompleted()
        {
        }

        public TextPopUp CreatePopUp()
        {
            return AddPopUp<TextPopUp>(ApplicationBase.Current.TextPopUpPrefab);
        }

        public ImagePopUp CreateImagePopUp()
        {
            return AddPopUp<ImagePopUp>(ApplicationBase.Current.ImagePopUpPrefab);
        }

        public SimpleImagePopUp CreateSimpleImagePopUp(GameObject prefab)
        {
            return AddPopUp<SimpleImagePopUp>(prefab);
        }

        private T AddPopUp<T>(GameObject prefab) where T : PopUpBase
        {
            // The prefab needs a T component; otherwise GetComponent gives null and null is added
            // to PopUps.
            var popUp = NGUITools.AddChild(gameObject, prefab).GetComponent<T>();
            PopUps.Add(popUp);
            return popUp;
        }
    }
}

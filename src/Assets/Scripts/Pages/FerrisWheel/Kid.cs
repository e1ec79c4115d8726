/*
 * Shows a kid holding a balloon with a letter and raises OnClick on a press released without a
 * completed drag, or as soon as a drag passes 7% of the screen width. Identical press and drag
 * handlers sit on the KidBoxCollider object and on this GameObject and share one set of tracking
 * variables. OnClick fires only while the label is enabled, so HideView makes the kid unclickable.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Pages.FerrisWheel
{
	public class Kid : MonoBehaviour
    {
        public BoxCollider BoxCollider;
        public BoxCollider KidBoxCollider;
        public UILabel Label;

        public event Action<Kid> OnClick;
        public bool EnableTouches { private get; set; }

        public UISprite View;

        public string Letter;
        public int KidNumber;

        private void Awake()
        {
            // Locals captured by all four handlers below, so both listeners share one gesture
            // state.
            var trackDrag = false;
			var actionDone = false;
			float dragDistance = 0;
            UIEventListener listener = UIEventListener.Get(KidBoxCollider.gameObject);
			listener.onPress += (go, isDown) =>
			{
				if (!EnableTouches) return;
				
				if (isDown)
				{
					trackDrag = true;
					actionDone = false;
					dragDistance = 0;
				}
				else
                {
                    // Once a drag has fired the click, the release does nothing, so one gesture
                    // gives one click.
                    if (!actionDone)
                    {
                        ButtonClicked();
                        trackDrag = false;
                    }
                }
            };

	        listener.onDrag += (go, delta) =>
	        {
		        if (!EnableTouches) return;

		        if (!trackDrag) return;
		        dragDistance += delta.magnitude;

		        // Distance sums each delta's magnitude; e.g. on a 1080-pixel-wide screen the click
		        // fires after more than 75.6 pixels of movement.
		        if (dragDistance > (Screen.width * 0.07f))
		        {
			        ButtonClicked();
			        trackDrag = false;
			        actionDone = true;
		        }
	        };

	        var pageListener = UIEventListener.Get(gameObject);
	        pageListener.onPress += (go, isDown) =>
	        {
		        if (!EnableTouches) return;
		        
		        if (isDown)
		        {
			        trackDrag = true;
			        actionDone = false;
			        dragDistance = 0;
		        }
		        else
		        {
			        if (!actionDone)
			        {
				        ButtonClicked();
				        trackDrag = false;
			        }
		        }
	        };

			pageListener.onDrag += (go, delta) =>
			{
				if (!EnableTouches) return;

				if (!trackDrag) return;
				dragDistance += delta.magnitude;

				if (dragDistance > (Screen.width * 0.07f))
				{
					ButtonClicked();
					trackDrag = false;
					actionDone = true;
				}
			};
        }

        private void ButtonClicked()
        {
            if (OnClick != null && Label.enabled)
            {
                OnClick(this);
            }
        }

        /// <summary>
        /// The sprite name uses KidNumber, so it must be set before Init.
        /// </summary>
        public void Init(char letter)
        {
            View.spriteName = "KidsWithBaloons_" + KidNumber;
            
            Letter = letter.ToString();
            Label.text = Letter;

            ShowView();
        }

        private void ShowView()
        {
            Label.enabled = true;
            View.enabled = true;
        }

        public void HideView()
        {
            Label.enabled = false;
            View.enabled = false;
        }

        /// <summary>
        /// Follows the sprite's enabled state, which ShowView and HideView set together with the
        /// label's.
        /// </summary>
        public bool IsActive { get { return View.enabled; } }
	}
}

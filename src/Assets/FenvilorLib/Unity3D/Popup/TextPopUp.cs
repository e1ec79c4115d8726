/*
 * Configures a text popup with a title, a message and up to three buttons (OK, Cancel, Later). It
 * scales the fonts to the screen height and stretches the body to a fraction of the screen. Every
 * font-size setter recomputes all label sizes at once, and the size-type setter chains into the
 * message-alignment setter, which moves the message's pivot and anchor. Awake either drops the
 * body in from above with a bounce or hides both panels for 50 ms before showing them. Update
 * reapplies the stretch each frame, and Close shrinks and fades the popup when animation is on.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup
{
  public class TextPopUp : PopUpBase
  {
		public GameObject CancelButton;
		public UILabel CancelButtonLable;

		public GameObject LaterButton;
		public UILabel LaterButtonLabel;

		public GameObject OkButton;
		public UILabel OkButtonLable;

		public UILabel Title;
		public UILabel Message;
    public UIWidget PopUpWidget;
	  public UIPanel HeaderPanel;

		public GameObject CrossCancel;
		/// <summary>
		/// Write-only toggle for the close-cross object; Awake sets it to false, so the cross stays
		/// hidden unless a caller turns it on after Awake.
		/// </summary>
		public Boolean CrossCancelVisible { set { CrossCancel.SetActive(value); } }

		/// <summary>
		/// Font sizes are base values on a 20-unit scale; each setter calls
		/// CalculateAndSetFontSizes, so all five label references must be assigned before any of
		/// these is set.
		/// </summary>
		private float _titleFontSize = 20;
		public float TitleFontSize
		{
			get { return _titleFontSize; }
			set { _titleFontSize = value; CalculateAndSetFontSizes(); }
		}

		private float _messageFontSize = 19;
		public float MessageFontSize
		{
			get { return _messageFontSize; }
			set { _messageFontSize = value; CalculateAndSetFontSizes(); }
		}

		private float _cancelFontSize = 18;
		public float CancelFontSize
		{
			get { return _cancelFontSize; }
			set { _cancelFontSize = value; CalculateAndSetFontSizes(); }
		}

		private float _laterFontSize = 20;
		public float LaterFontSize
		{
			get { return _laterFontSize; }
			set { _laterFontSize = value; CalculateAndSetFontSizes(); }
		}

		private float _okFontSize = 20;
		public float OkFontSize
		{
			get { return _okFontSize; }
			set { _okFontSize = value; CalculateAndSetFontSizes(); }
		}


	  /// <summary>
	  /// Fraction of the parent size (width, height) that the popup body stretches to;
	  /// SettingStretch copies it to the UIStretch every frame, so a change takes effect on the
	  /// next Update.
	  /// </summary>
	  public Vector2 PopupRelativeSize = new Vector2(.75f, .65f);

		private TextPopupType _sizeType = TextPopupType.CenteredPopup;
		/// <summary>
		/// Setting the type also overwrites PopupRelativeSize and MessageAlignment, discarding
		/// values set earlier for either; an unknown value throws after _sizeType has already been
		/// stored.
		/// </summary>
		public TextPopupType SizeType
		{
			get { return _sizeType; }
			set
			{
				_sizeType = value;

				switch (_sizeType)
				{
					case TextPopupType.FullScreenPopup:
						PopupRelativeSize = new Vector2(.94f, .94f);
						MessageAlignment = TextAlignment.Left;
						break;
					case TextPopupType.CenteredPopup:
						PopupRelativeSize = new Vector2(.75f, .65f);
						MessageAlignment = TextAlignment.Center;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		private TextAlignment _messageAlignment = TextAlignment.Center;
		/// <summary>
		/// Aligns the message by setting both the label pivot and its UIAnchor side. Left and Right
		/// keep the anchor's current y offset and apply a 0.1 relative x offset inward, while
		/// Center zeroes both offsets. Message must carry a UIAnchor component.
		/// </summary>
		public TextAlignment MessageAlignment
		{
			get { return _messageAlignment; }
			set
			{
				_messageAlignment = value;

				var anchor = Message.GetComponent<UIAnchor>();

				switch (_messageAlignment)
				{
					case TextAlignment.Left:
						Message.pivot = UIWidget.Pivot.Left;
						anchor.side = UIAnchor.Side.Left;
						anchor.relativeOffset = new Vector2(.1f, anchor.relativeOffset.y);
						break;
					case TextAlignment.Center:
						Message.pivot = UIWidget.Pivot.Center;
						anchor.side = UIAnchor.Side.Center;
						anchor.relativeOffset = new Vector2(0, 0);
						break;
					case TextAlignment.Right:
						Message.pivot = UIWidget.Pivot.Right;
						anchor.side = UIAnchor.Side.Right;
						anchor.relativeOffset = new Vector2(-.1f, anchor.relativeOffset.y);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		private TextAlignment _titleAlignment = TextAlignment.Center;
	  /// <summary>
	  /// Uses the same pivot and anchor mapping as MessageAlignment, applied to the Title label and
	  /// its UIAnchor.
	  /// </summary>
	  public TextAlignment TitleAlignment
	  {
		  get { return _titleAlignment; }
			set
			{
				_titleAlignment = value;

				Title.pivot = UIWidget.Pivot.Left;

			  var anchor = Title.GetComponent<UIAnchor>();

				switch (_titleAlignment)
				{
					case TextAlignment.Left:
						Title.pivot = UIWidget.Pivot.Left;
						anchor.side = UIAnchor.Side.Left;
						anchor.relativeOffset = new Vector2(.1f, anchor.relativeOffset.y);
						break;
					case TextAlignment.Center:
						Title.pivot = UIWidget.Pivot.Center;
						anchor.side = UIAnchor.Side.Center;
						anchor.relativeOffset = new Vector2(0, 0);
						break;
					case TextAlignment.Right:
						Title.pivot = UIWidget.Pivot.Right;
						anchor.side = UIAnchor.Side.Right;
						anchor.relativeOffset = new Vector2(-.1f, anchor.relativeOffset.y);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
	  }

		/// <summary>
		/// Write-only; puts the header panel one depth above this object's own UIPanel so the
		/// header draws over the body.
		/// </summary>
		public int Depth
		{
			set
			{
				GetComponent<UIPanel>().depth = value;
				HeaderPanel.depth = value + 1;
			}
		}

		/// <summary>
		/// Runs after the base Awake, so fonts and stretch are applied before the first frame
		/// renders.
		/// </summary>
		protected override void Awake()
	  {
	    base.Awake();

			CalculateAndSetFontSizes();
			SettingStretch();

			CrossCancelVisible = false;

		  if (AnimateOpenClose)
		  {
				// Starts the body at local y = Screen.height, above the view; each animation tick
				// writes the animated value into the body's local y and keeps its x.
				var panelTransform = PopUpWidget.transform;
				panelTransform.localPosition = new Vector3(PopUpWidget.transform.localPosition.x, Screen.height);

				var doubleAnimation = new DoubleAnimation
				{
					Duration = TimeSpan.FromSeconds(1),
					EasingFunction = new Animations.EasingFunction.BounceEase{ EasingMode = Animations.EasingFunction.EasingMode.EaseOut },
					From = Screen.height,
				};

				doubleAnimation.Tick += (value) =>
				{
					PopUpWidget.transform.localPosition = new Vector3(PopUpWidget.transform.localPosition.x, (float)value);
				};

				var storyboard = gameObject.AddComponent<Storyboard>();
				storyboard.Children.Add(doubleAnimation);
				storyboard.Begin();
		  }
			else
			{
				// With animation off, both panels are made transparent and a one-shot 50 ms timer
				// restores full alpha, then stops and removes itself.
				var panel = gameObject.GetComponent<UIPanel>();
				panel.alpha = HeaderPanel.alpha = 0;

				var dt = gameObject.AddComponent<DispatcherTimer>();
				dt.Interval = new TimeSpan(0, 0, 0, 0, 50);
				dt.Tick += (sender, args) =>
				{
					panel.alpha = HeaderPanel.alpha = 1;

					dt.Stop();
					UnityEngine.Object.Destroy(dt);
				};

				dt.Begin();
			}
    }

    /// <summary>
    /// Reapplies the stretch each frame so changes to PopupRelativeSize or the screen size show up,
    /// and resizes the cross collider before the base update runs.
    /// </summary>
    protected override void Update()
    {
	    SettingStretch();
	    ExtendCrossCollider();

      base.Update();
    }

    /// <summary>
    /// Disabling the popup destroys its whole GameObject, so a hidden popup cannot be shown again;
    /// showing it again needs a new instance.
    /// </summary>
    private void OnDisable()
    {
      Destroy(gameObject);
    }

    /// <summary>
    /// Scale is Screen.height * 0.055 / 20 in landscape and Screen.height * 0.04 / 20 otherwise.
    /// For example, a landscape screen 1080 high gives a scale of 2.97, so a Title size of 20
    /// becomes 59 and a Cancel size of 18 becomes 53 after truncation.
    /// </summary>
    private void CalculateAndSetFontSizes()
    {
      var scale = Screen.width > Screen.height ? Screen.height * 0.055f / 20 : Screen.height * 0.04f / 20;

      Title.fontSize = (int)(TitleFontSize * scale);
      Message.fontSize = (int)(MessageFontSize * scale);
			CancelButtonLable.fontSize = (int) (CancelFontSize * scale);
			LaterButtonLabel.fontSize = (int)(LaterFontSize * scale);
			OkButtonLable.fontSize = (int)(OkFontSize * scale);
    }

		private bool _messageColorBlack = true;
		/// <summary>
		/// True paints the message black and false paints it white; the field initializer does not
		/// touch the label, so the color changes only when this property is set.
		/// </summary>
		public bool MessageColorBlack
		{
			get { return _messageColorBlack; }
			set { _messageColorBlack = value; Message.color = _messageColorBlack ? Color.black : Color.white; }
		}

    /// <summary>
    /// Requires a UIStretch on PopUpWidget; called from both Awake and every Update.
    /// </summary>
    private void SettingStretch()
    {
			var stretchSettings = PopUpWidget.GetComponent<UIStretch>();
			stretchSettings.relativeSize = PopupRelativeSize;
    }

		/// <summary>
		/// Runs only while the cross is active in the hierarchy. The box collider becomes 1.6 times
		/// the widget width and 1.5 times its height, with z 0, so a 40x40 widget gets a 64x60
		/// collider.
		/// </summary>
		private void ExtendCrossCollider()
		{
			if (!CrossCancel.activeInHierarchy)
				return;

			var crossCancelWidget = CrossCancel.GetComponent<UIWidget>();
			var boxCollider = CrossCancel.GetComponent<BoxCollider>();
			boxCollider.size = new Vector3(crossCancelWidget.width * 1.6f, crossCancelWidget.height * 1.5f);
		}

    /// <summary>
    /// Handles counts of 1, 2 or 3; any other count changes nothing. One button hides Cancel and
    /// Later and zeroes OK's x offset. Two buttons place OK and Cancel at ±0.24, and three place
    /// them at ±0.32 with Later at x 0, all at y −0.30; okButtonLeft gives OK the positive offset
    /// and Cancel the negative one. Only count 3 activates Later, and no count reactivates Cancel.
    /// </summary>
    public void SetButtonsCount(int count, bool okButtonLeft)
    {
      if (count == 1)
      {
        LaterButton.SetActive(false);
        CancelButton.SetActive(false);
			  OkButton.GetComponent<UIAnchor>().relativeOffset.x = 0;
      }

      if (count == 2)
      {
        OkButton.GetComponentInChildren<UILabel>().GetComponent<UIStretch>().relativeSize = new Vector2(0.34f, 0.17f);
        CancelButton.GetComponentInChildren<UILabel>().GetComponent<UIStretch>().relativeSize = new Vector2(0.34f, 0.17f);
				OkButton.GetComponent<UIAnchor>().relativeOffset = new Vector2(okButtonLeft ? .24f : -.24f, -.30f);
				CancelButton.GetComponent<UIAnchor>().relativeOffset = new Vector2(okButtonLeft ? -.24f : .24f, -.30f);
        LaterButton.SetActive(false);
      }

      if (count == 3)
      {
        LaterButton.SetActive(true);
        OkButton.GetComponentInChildren<UILabel>().GetComponent<UIStretch>().relativeSize = new Vector2(0.24f, 0.18f);
        CancelButton.GetComponentInChildren<UILabel>().GetComponent<UIStretch>().relativeSize = new Vector2(0.225f, 0.17f);
				LaterButton.GetComponentInChildren<UILabel>().GetComponent<UIStretch>().relativeSize = new Vector2(0.225f, 0.17f);
				OkButton.GetComponent<UIAnchor>().relativeOffset = new Vector2(okButtonLeft ? .32f : -.32f, -.30f);
				CancelButton.GetComponent<UIAnchor>().relativeOffset = new Vector2(okButtonLeft ? -.32f : .32f, -.30f);
				LaterButton.GetComponent<UIAnchor>().relativeOffset = new Vector2(0f, -.30f);
      }
    }

    public void SetTitle(string text)
    {
      Title.text = text;
    }

    public void SetMessage(string text)
    {
      Message.text = text;
    }

    public void SetOkButtonLable(string text)
    {
      OkButtonLable.text = text;
    }

    public void SetCancelButtonLable(string text)
    {
      CancelButtonLable.text = text;
    }

    /// <summary>
    /// With animation off, defers to the base close. Otherwise it animates the body scale and the
    /// background alpha from 1 over 0.2 s and runs onComplete, if given, when the storyboard
    /// completes. It also activates EnableProtection immediately when it exists, and this path
    /// never calls base.Close.
    /// </summary>
    public override void Close(Action onComplete)
    {
      if (!AnimateOpenClose)
      {
        base.Close(onComplete);
        return;
      }

      var doubleAnimation = new DoubleAnimation
      {
        Duration = TimeSpan.FromSeconds(.2),
        From = 1,
      };

      doubleAnimation.Tick += (value) =>
      {
        PopUpWidget.transform.localScale = new Vector3((float)value, (float)value);
        Background.alpha = (float)value;
      };

      var storyboard = gameObject.AddComponent<Storyboard>();
      storyboard.Children.Add(doubleAnimation);
      storyboard.Begin();

      storyboard.Completed += (sender, args) =>
      {
        if (onComplete != null)
          onComplete();
      };

      if (EnableProtection != null)
        EnableProtection.gameObject.SetActive(true);
    }
	}
}

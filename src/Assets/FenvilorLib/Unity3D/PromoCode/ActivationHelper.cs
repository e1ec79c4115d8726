/*
 * Asks for an activation code through the native plugin while the app is not activated, then
 * reports the result in a one-button text popup. OnCodeEntered clears the notify manager's showing
 * flag, checks the code, and shows the success, expired or invalid text. The OK button navigates
 * back once after a failure, and twice after a success, where it also re-enables back navigation
 * by Escape.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;

namespace Assets.FenvilorLib.Unity3D.PromoCode
{
  public class ActivationHelper : NotifyHelperBase
  {
		public static string Title = "Please Activate Your Copy";
		public static string Message = "Activation Code";
		public static string OkText = "Activate";

	  public static string InvalidTitle = "Invalid activation code";
		public static string InvalidMessage = "Invalid activation code";

		public static string ExpiredTitle = "Activation code has expired";
		public static string ExpiredMessage = "Activation code has expired";

	  public static string CorrectTitle = "Activated successfully!";
		public static string CorrectMessage = "Activated successfully!";

    private readonly ActivationCodeManager _activationManager;

    public ActivationHelper()
    {
	    _activationManager = new ActivationCodeManager();
    }

    /// <summary>
    /// True until the options report activation, so a successful code stops the prompt.
    /// </summary>
    public override bool NeedShowPopUp
    {
      get { return !ApplicationBase.Options.IsActivated; }
    }

    public override void Init()
    {
    }

    /// <summary>
    /// Returns true right after asking the native plugin for the dialog; it does not wait for any
    /// input.
    /// </summary>
    public override bool ShowPopUp()
    {
			var plugin = new NativePluginFactory().GetNativePlugin();
	    plugin.ShowPromoCodeActivationDialog();
	    return true;
    }

    public override void UnloadResoursesIfNotShowed()
    {
    }

		public void OnCodeEntered(string code)
		{
			NotifyManager.PopUpIsShowing = false;
			var result = _activationManager.TryActivate(code);
			if (result == ActivationCodeManager.ActivationResult.Success)
				ShowSuccessMessage();
			else if (result == ActivationCodeManager.ActivationResult.ExpiredCode)
				ShowUnsuccessMessage(ExpiredTitle, ExpiredMessage);
			else
				ShowUnsuccessMessage(InvalidTitle, InvalidMessage);
		}

		/// <summary>
		/// Turns off the open/close animation only while this popup is created, then sets it to
		/// true whatever its earlier value was. The popup gets a single OK button at depth 41, so
		/// its header panel sits at 42.
		/// </summary>
		private UIButtonSimple ShowInfoPopUp(string titleMessage, string infoMessage)
		{
			PopUpBase.AnimateOpenClose = false;
			var popup = ApplicationBase.NavigationController.ActivPage().CreatePopUp();
			PopUpBase.AnimateOpenClose = true;

			popup.SetButtonsCount(1, true);
			popup.Depth = 41;
			popup.SetTitle(titleMessage);
			popup.SetMessage(infoMessage);
			popup.SetOkButtonLable("OK");

			var okButton = popup.OkButton.GetComponent<UIButtonSimple>();
			return okButton;
		}

	  private void ShowUnsuccessMessage(string titleMessage, string infoMessage)
			{
			var okButton = ShowInfoPopUp(titleMessage, infoMessage);

			okButton.Click += (sender, args) =>
			{
				ApplicationBase.NavigationController.GoBack();
			};
		}

		private void ShowSuccessMessage()
		{
			var okButton = ShowInfoPopUp(CorrectTitle, CorrectMessage);

			okButton.Click += (sender, args) =>
			{
				ApplicationBase.NavigationController.GoBack();
				ApplicationBase.NavigationController.GoBack();
				ApplicationBase.Current.BackNavigationByEscape = true;
			};
		}
	}
}

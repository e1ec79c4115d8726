/*
 * Runs a page where the child drags decorations from a selection panel onto the current reward
 * platform, and can move decorations already placed on it. On navigation it loads the platform
 * texture and collider contour and the decorations atlas, then builds proposed items under the
 * selection panel and attached items under the platform. It then plays an intro chosen by the
 * platform's state. A proposed item dropped with any target point inside the platform's polygon
 * collider is recorded through RewardsDataManager and replaced by an attached item; the counter is
 * updated and the Next or Parade button appears with a repeating hand hint. Voice and hand hints
 * are RepeatHint objects, each stopped before a new one starts and again when the page is left,
 * where loaded textures are unloaded and generated children removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Pages.Rewards;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.HandHint.Drag;
using Assets.FenvilorLib.Unity3D.HandHint.Tap;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Pages
{
	public class DecoratingPlatformPage : PageBase
	{
		[SerializeField]
		private UITexture _currentPlatform;
		/// <summary>
		/// Read from RewardsDataManager on each navigation; supplies the asset name, collider
		/// contour and both decoration lists.
		/// </summary>
		private RewardModel _currentPlatformModel;
		[SerializeField]
		private GameObject _selectionPanel;
		public GameObject NextButton;
		public GameObject ParadeButton;
		public UILabel AttachedItemsDisplay;
		public DragHandHint DragDecorationHandHint;
		public TapHandHint TapHandHint;

		public DecorationItem DecorationPrefab;

		/// <summary>
		/// Proposed items created for the selection panel; BlockProposedDecorations and
		/// UnblockProposedDecorations toggle dragging on every entry.
		/// </summary>
		private List<DecorationItem> _proposedDecorations = new List<DecorationItem>();
		private UIAtlas _currentDecorationsAtlas;
		private RepeatHint _buttonHintHand;
		private RepeatHint _decorationVoiceHint;

		private readonly System.Random _randomVoices = new System.Random();
		/// <summary>
		/// Stays true until the first-decoration intro has played once for this page instance, so
		/// the long intro is not repeated on later visits.
		/// </summary>
		private bool _playFirstIntro = true;
		/// <summary>
		/// Item currently moved by the drag hand hint; cleared when that hint stops or is released.
		/// </summary>
		private DecorationItem _tutorialDecoration;
		/// <summary>
		/// Touches on proposed items since the last drag; on reaching 4 at touch end, the drag hand
		/// hint is shown and the count resets.
		/// </summary>
		private int _tapsOnDecorationCounter;
		/// <summary>
		/// Kept so that starting a drag can stop the intro before it plays its sounds.
		/// </summary>
		private IEnumerator _playIntroCoroutine;
		private Texture2D _platformTexture;
		private Texture2D _decorTexture;


		/// <summary>
		/// Rebuilds the layout from the current model and writes the counter at once without a
		/// sound. LayoutProposedDecorations has just unblocked every item, so the check below
		/// re-blocks them when the intro will hold input.
		/// </summary>
		public override void OnNavigatedTo(object arg)
		{
			base.OnNavigatedTo(arg);


			_currentPlatformModel = RewardsDataManager.Instance.CurrentPlatform;
			_proposedDecorations = new List<DecorationItem>();
			ShowCurrentReward();
			StartCoroutine(SetDisplayValue(false, TimeSpan.Zero));
			// Same two conditions PlayIntro tests after its one-second wait; blocking here keeps
			// items from being dragged during that wait.
			if ((_currentPlatformModel.WaitingForFirstDecoration && _playFirstIntro) || RewardsDataManager.Instance.CurrentPlatform.IsDecorationAttached(RewardsDataManager.Instance.DemoActivityId))
			{
				BlockProposedDecorations(null);
			}
			Application.AppMediaPlayer.StopParkAmbience();
			Application.AppMediaPlayer.BackgroundMusicTurnVolumeOff();
		}

		public override void OnNavigatedToCompleted()
		{
			base.OnNavigatedToCompleted();

			if (Application.AppOptions.PlayBackgroundSound)
			{
				Application.AppMediaPlayer.PlaySoundEffect("Rewards/decorating_music", false, true, 0.2f);
			}
			StartCoroutine(_playIntroCoroutine = PlayIntro());

		}

		/// <summary>
		/// Waits one second, then takes one branch: the demo activity's decoration is already
		/// attached, so a sound plays and the page goes back; the first decoration is awaited, so
		/// intro and instruction play before the voice hint starts and items unblock; otherwise a
		/// correct sound plays and an instruction follows after 1500 ms.
		/// </summary>
		private IEnumerator PlayIntro()
		{
			yield return new WaitForSeconds(1f);

			if (RewardsDataManager.Instance.CurrentPlatform.IsDecorationAttached(RewardsDataManager.Instance.DemoActivityId))
			{
				Application.AppMediaPlayer.PlaySound("Rewards/Rewards_Sticker_already_got", () => StartCoroutine(GoBackWithDelay()));
				StopDecorationVoiceHint();
				StopButtonsHandHints();

				yield break;
			}

			if (_currentPlatformModel.WaitingForFirstDecoration && _playFirstIntro)
			{
				_playFirstIntro = false;
				BlockProposedDecorations(null);
				Application.AppMediaPlayer.PlaySoundsLine(() =>
				{
					StartDecorationVoiceHint();
					UnblockProposedDecorations();
				}, "Rewards/Rewards_Intro", "Rewards/Rewards_Instruction_FIRST");
				yield break;
			}

			Application.AppMediaPlayer.PlayCorrectSound();
			if (_currentPlatformModel.WaitingForLastDecoration)
			{
				Application.AppMediaPlayer.DeferredSoundPlay("Rewards/Rewards_Instruction_Last", 1500);
			}
			else
			{
				// Next(1, 5) yields 1 to 4, so the clip is one of four, e.g.
				// "Rewards/Rewards_Instruction_Random3". Only this branch, not the last-decoration
				// one, starts the voice hint when the clip ends.
				Application.AppMediaPlayer.DeferredSoundPlay("Rewards/Rewards_Instruction_Random" + _randomVoices.Next(1, 5), 1500, false, StartDecorationVoiceHint);
			}

		}

		private IEnumerator GoBackWithDelay()
		{
			yield return new WaitForSeconds(1.5f);
			ApplicationBase.NavigationController.GoBack();
		}

		/// <summary>
		/// Hints and all audio are stopped before assets are unloaded; DemoActivityId is cleared so
		/// the next visit is not treated as the demo case.
		/// </summary>
		public override void OnNavigatedFrom()
		{
			StopDecorationVoiceHint();
			StopButtonsHandHints();
			Application.AppMediaPlayer.StopAllSounds();
			Application.AppMediaPlayer.StopAllSoundEffects();
			Application.AppMediaPlayer.Finalize();
			RewardsDataManager.Instance.DemoActivityId = null;
			UnloadCurrentDecoration();
			base.OnNavigatedFrom();
		}

		public override void OnNavigatedFromCompleted()
		{
			StopAnimateParadeButton();
			base.OnNavigatedFromCompleted();
		}

		private void StopAnimateParadeButton()
		{
			ParadeButton.transform.localScale = Vector2.one;
		}
		/// <summary>
		/// Unloads the platform texture and the atlas texture, then removes every generated item
		/// from both the selection panel and the platform.
		/// </summary>
		private void UnloadCurrentDecoration()
		{
			ResourcesWrapper.UnloadAsset(_platformTexture);
			ResourcesWrapper.UnloadAsset(_currentDecorationsAtlas.spriteMaterial.mainTexture);

			_selectionPanel.RemoveAllChild();
			_currentPlatform.gameObject.RemoveAllChild();
		}


		private void ShowCurrentReward()
		{

			ShowPlatform();
			LayoutDecorations();
			ShowOrHideNextButton(false);
			ShowOrHideParadeButton(false);
		}

		/// <summary>
		/// The previous texture is unloaded before the new one is loaded; the path is built from
		/// the platform name. Path 0 of the collider is set to the model's contour so overlap tests
		/// match this platform's shape.
		/// </summary>
		private void ShowPlatform()
		{
			ResourcesWrapper.UnloadAsset(_platformTexture);
			_platformTexture = ResourcesWrapper.Load("Images/Rewards/Platforms/" + _currentPlatformModel.Name + "/platform") as Texture2D;

			_currentPlatform.mainTexture = _platformTexture;
			_currentPlatform.GetComponent<PolygonCollider2D>().SetPath(0, _currentPlatformModel.AttachedAreaContour.ToArray());
		}

		private void LayoutDecorations()
		{
			_currentDecorationsAtlas = Resources.Load<GameObject>("Images/Rewards/Platforms/" + _currentPlatformModel.Name
				+ "/decorations/" + _currentPlatformModel.Name + " Atlas").GetComponent<UIAtlas>();

			// The texture is loaded only when the atlas material has none; it is kept in
			// _decorTexture so the next load can unload it first.
			if (_currentDecorationsAtlas.spriteMaterial.mainTexture == null)
			{
				ResourcesWrapper.UnloadAsset(_decorTexture);
				_decorTexture = ResourcesWrapper.Load("Images/Rewards/Platforms/" + _currentPlatformModel.Name
				+ "/decorations/" + _currentPlatformModel.Name + " Atlas") as Texture2D;

				_currentDecorationsAtlas.spriteMaterial.mainTexture = _decorTexture;
			}

			LayoutProposedDecorations();
			LayoutAttachedDecorations();
		}

		/// <summary>
		/// The list and the panel's children are cleared before items are recreated, so repeated
		/// navigation does not duplicate them; all items end up draggable.
		/// </summary>
		private void LayoutProposedDecorations()
		{
			_proposedDecorations.Clear();
			_selectionPanel.RemoveAllChild();

			foreach (var decoration in _currentPlatformModel.ProposedDecorations)
			{
				NewProposedDecoration(decoration);
			}
			UnblockProposedDecorations();

		}

		/// <summary>
		/// Drag is disabled from the start when the demo activity's decoration is already attached
		/// to the current platform.
		/// </summary>
		private void NewProposedDecoration(DecorationModel decoration)
		{
			var item = Instantiate(DecorationPrefab) as DecorationItem;

			item.transform.parent = _selectionPanel.transform;
			item.name = "decoration" + decoration.Id;
			item.EnableDrag = !RewardsDataManager.Instance.CurrentPlatform.IsDecorationAttached(RewardsDataManager.Instance.DemoActivityId);
			item.Init(decoration, _currentDecorationsAtlas, 0.78f, 5);

			item.TouchBegan += (sender, args) =>
					{
						Application.AppMediaPlayer.PlaySoundEffect("Rewards/drag_item", false);
						_tapsOnDecorationCounter++;
					};

			// Ignored while the drag hand hint is animating, so the hint's own movement is not
			// handled as a drop.
			item.TouchEnded += (sender, args) =>
					{
						if (DragDecorationHandHint.IsAnimating)
						{
							return;
						}
						TryToAttach(sender, args);
						if (_tapsOnDecorationCounter >= 4)
						{
							ShowDecorationHintHand(sender as DecorationItem);
							_tapsOnDecorationCounter = 0;
						}
					};
			// Any drag cancels pending sounds, sound timers and the intro, locks every other
			// proposed item, and sends a different tutorial item back to its place.
			item.DragBegan += (sender, args) =>
					{
						_tapsOnDecorationCounter = 0;
						Application.AppMediaPlayer.StopAllSounds();
						Application.AppMediaPlayer.StopAllSoundTimers();
						StopCoroutine(_playIntroCoroutine);
						BlockProposedDecorations(sender);
						if (_tutorialDecoration != sender as DecorationItem && _tutorialDecoration != null)
						{
							_tutorialDecoration.AnimateToPlace();
						}
						StopDecorationVoiceHint();
						StopDecorationHandHint();
					};
			_proposedDecorations.Add(item);
		}

		/// <summary>
		/// On a hit, the item is attached, hints stop and the counter updates after 750 ms with a
		/// sound, followed by the Parade button if decorating is finished or the Next button
		/// otherwise. Proposed items stay blocked after a hit; only a miss animates the item back
		/// and unblocks them all.
		/// </summary>
		private void TryToAttach(object sender, EventArgs eventArgs)
		{
			var item = sender as DecorationItem;
			if (PlatformOverlapsDecoration(item))
			{
				AttachDecoration(item);

				Application.AppMediaPlayer.PlaySoundEffect("Rewards/drop_item", false);
				StopButtonsHandHints();
				StopDecorationVoiceHint();
				StartCoroutine(SetDisplayValue(true, TimeSpan.FromMilliseconds(750)));
				if (_currentPlatformModel.IsDecoratingFinished)
				{
					RewardsDataManager.Instance.NeedChoosePlatform = true;
					ShowOrHideNextButton(false);
					ShowOrHideParadeButton(true);
					ShowParadeButtonHintHand();
				}
				else
				{
					ShowOrHideNextButton(true);
					StartNextButtonHintHand();
				}

				// The demo activity id becomes the checkmark id and is then cleared, so later
				// drops on this page do not count as the demo.
				RewardsDataManager.Instance.DemoCheckmarkId = RewardsDataManager.Instance.DemoActivityId;
				RewardsDataManager.Instance.DemoActivityId = null;
			}
			else
			{
				item.AnimateToPlace();
				UnblockProposedDecorations();
				if (!_currentPlatformModel.WaitingForLastDecoration)
				{
					StartDecorationVoiceHint();
				}
			}

		}

		/// <summary>
		/// Reparenting comes first so localPosition is in platform space when stored; a fresh
		/// attached item is built from the model and the dragged object is destroyed.
		/// </summary>
		private void AttachDecoration(DecorationItem decoration)
		{
			decoration.transform.parent = _currentPlatform.transform;

			RewardsDataManager.Instance.AttachDecoration(decoration.Model.Id, decoration.transform.localPosition);
			NewAttachedDecoration(decoration.Model);
			Destroy(decoration.gameObject);
		}

		/// <summary>
		/// Clears the platform's children, then creates one attached item for each decoration in
		/// the model.
		/// </summary>
		private void LayoutAttachedDecorations()
		{
			_currentPlatform.gameObject.RemoveAllChild();

			foreach (var decoration in _currentPlatformModel.AttachedDecorations)
			{
				NewAttachedDecoration(decoration);
			}
		}

		/// <summary>
		/// Attached items play a sound on touch and route the touch end to TryMoving, so they can
		/// be repositioned but not removed.
		/// </summary>
		private void NewAttachedDecoration(DecorationModel decoration)
		{
			var item = Instantiate(DecorationPrefab) as DecorationItem;
			item.transform.parent = _currentPlatform.transform;
			item.name = "decoration" + decoration.Id;
			item.Init(decoration, _currentDecorationsAtlas, 1f, 0);

			item.TouchBegan += (sender, args) =>
					{
						Application.AppMediaPlayer.PlaySoundEffect("Rewards/drag_item", false);
					};

			item.TouchEnded += TryMoving;

		}

		/// <summary>
		/// A drop still over the platform stores the new position with a fresh depth from
		/// GetNextDepth, then refreshes the item from its model; a drop outside returns it to its
		/// stored place.
		/// </summary>
		private void TryMoving(object sender, EventArgs eventArgs)
		{
			var item = sender as DecorationItem;
			if (PlatformOverlapsDecoration(item))
			{
				Application.AppMediaPlayer.PlaySoundEffect("Rewards/drop_item", false);
				var depth = RewardsDataManager.Instance.GetNextDepth();
				RewardsDataManager.Instance.ReattachDecoration(item.Model, item.transform.localPosition, depth);

				item.UpdateWithModel();
			}
			else
			{
				item.AnimateToPlace();
			}
		}

		/// <summary>
		/// One target point inside the platform's polygon collider is enough for a hit.
		/// </summary>
		private bool PlatformOverlapsDecoration(DecorationItem item)
		{
			return item.GetTargetPoints().Any(point => _currentPlatform.GetComponent<PolygonCollider2D>().OverlapPoint(point));
		}

		/// <summary>
		/// Disables drag on every proposed item except sender; passing null disables all of them.
		/// </summary>
		private void BlockProposedDecorations(object sender)
		{
			foreach (var item in _proposedDecorations.Where(item => item != sender))
			{
				item.EnableDrag = false;
			}
		}

		private void UnblockProposedDecorations()
		{
			foreach (var item in _proposedDecorations)
			{
				item.EnableDrag = true;
			}
		}

		private void ShowOrHideNextButton(bool state)
		{
			NextButton.SetActive(state);
		}

		/// <summary>
		/// Showing is delayed 1.5 s by a coroutine that also plays a sound; hiding takes effect at
		/// once.
		/// </summary>
		private void ShowOrHideParadeButton(bool state)
		{
			if (state)
			{
				StartCoroutine(ShowParadeButtonAfterDelay());
			}
			else
			{
				ParadeButton.SetActive(false);
			}
		}

		private IEnumerator ShowParadeButtonAfterDelay()
		{
			yield return new WaitForSeconds(1.5f);
			ParadeButton.SetActive(true);
			Application.AppMediaPlayer.PlaySoundEffect("Rewards/parade_button");
		}

		/// <summary>
		/// Replaces any running button hint with a repeating tap hint aimed at the Parade button.
		/// </summary>
		private void ShowParadeButtonHintHand()
		{
			StopButtonsHandHints();
			_buttonHintHand = new RepeatHint(gameObject, TimeSpan.FromSeconds(7),
																		TimeSpan.FromSeconds(10),
																		3,
																		() =>
																		{
																			TapHandHint.TargetObject = ParadeButton.gameObject;
																			TapHandHint.Play();
																			return TimeSpan.FromSeconds(4);
																		});
			_buttonHintHand.Start();
		}

		/// <summary>
		/// Same as the Parade hint, but the tap hand targets the Next button.
		/// </summary>
		private void StartNextButtonHintHand()
		{
			StopButtonsHandHints();
			_buttonHintHand = new RepeatHint(gameObject, TimeSpan.FromSeconds(7),
																		TimeSpan.FromSeconds(10),
																		3,
																		() =>
																		{
																			TapHandHint.TargetObject = NextButton.gameObject;
																			TapHandHint.Play();
																			return TimeSpan.FromSeconds(4);
																		});
			_buttonHintHand.Start();
		}

		private void StopButtonsHandHints()
		{
			if (_buttonHintHand != null)
			{
				_buttonHintHand.Stop();
			}
			TapHandHint.Stop();
		}


		/// <summary>
		/// Stops any running reminder first so only one voice hint repeats at a time.
		/// </summary>
		private void StartDecorationVoiceHint()
		{
			StopDecorationVoiceHint();
			_decorationVoiceHint = new RepeatHint(gameObject, TimeSpan.FromSeconds(10),
												TimeSpan.FromSeconds(10),
												3,
												() =>
												{
													Application.AppMediaPlayer.PlaySound("Rewards/Rewards_Reminder");
													return TimeSpan.FromSeconds(4);
												});
			_decorationVoiceHint.Start();
		}



		/// <summary>
		/// The target lies 65% of the way from the decoration to the platform's position; e.g.
		/// decoration at (0,0,0) and platform at (2,0,0) give (1.3,0,0). Stopped only clears the
		/// reference, while Unpressed first sends the item back to its place.
		/// </summary>
		private void ShowDecorationHintHand(DecorationItem tutorialDecoration)
		{
			_tutorialDecoration = tutorialDecoration;
			Vector3 platformPosition = _currentPlatform.transform.position;
			Vector3 lineDirection = platformPosition - _tutorialDecoration.transform.position;
			Vector3 targetPointOfDecor = _tutorialDecoration.transform.position + (lineDirection) * 0.65f;
			_tutorialDecoration.SetDepthForDrag();

			DragDecorationHandHint.Stopped = () =>
							   {
								   _tutorialDecoration = null;
							   };
			DragDecorationHandHint.Unpressed = () =>
							    {
								    _tutorialDecoration.AnimateToPlace();
								    _tutorialDecoration = null;
							    };
			DragDecorationHandHint.Init(_tutorialDecoration.gameObject.transform.position, targetPointOfDecor, TimeSpan.FromSeconds(1.5), _tutorialDecoration.transform);
			DragDecorationHandHint.Play();
		}

		private void StopDecorationVoiceHint()
		{
			if (_decorationVoiceHint != null)
			{
				_decorationVoiceHint.Stop();
			}
		}

		private void StopDecorationHandHint()
		{
			DragDecorationHandHint.Stop();
		}

		/// <summary>
		/// Waits for delay, then shows the attached count out of 8, e.g. "3/8". The score sound is
		/// stopped before replaying so quick drops restart it.
		/// </summary>
		private IEnumerator SetDisplayValue(bool soundEffect, TimeSpan delay)
		{
			yield return new WaitForSeconds((float)delay.TotalSeconds);
			AttachedItemsDisplay.text = _currentPlatformModel.AttachedDecorationsCount + "/8";
			if (soundEffect)
			{
				Application.AppMediaPlayer.StopSoundEffect("identify_vowels/identify_vowels_score2");
				Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_score2");
			}
		}

	}
}

/*
 * Star cell that switches its sprite between a marked and an unmarked name and reports the
 * sprite's size for layout. AnimateFill sets the filled sprite, plays a zoom animator state and
 * plays an appearing sound. The sprite, animator and audio source must all sit on the same object,
 * and each is fetched once in Awake.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.ProgressTools
{
  public class ProgressStar : ProgressItemBase
  {
    private UISprite _sprite;
    private Animator _animator;
	  private AudioSource _appearingSound;

	  private void Awake()
	  {
		  _sprite = GetComponent<UISprite>();
		  _animator = GetComponent<Animator>();
		  _appearingSound = GetComponent<AudioSource>();
	  }

	  public override void SetFill()
    {
      _sprite.spriteName = "markedStar";
    }

    public override void AnimateFill()
    {
      SetFill();
      _animator.Play("ZoomInOutAnimation");
      _appearingSound.Play();
    }

    public override void SetEmpty()
    {
      _sprite.spriteName = "unmarkedStar";
    }

    public override int GetWidth()
    {
      return _sprite.width;
    }

    public override int GetHeight()
    {
      return _sprite.height;
    }

	  public override int Depth { set { _sprite.depth = value; } }
  }
}

/*
 * Contract for one cell of the progress bar: filled, animated-fill and empty states, the pixel
 * width and height used for layout, and a write-only draw depth.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.ProgressTools
{
  public abstract class ProgressItemBase : MonoBehaviour
  {
    public abstract void SetFill();

    public abstract void AnimateFill();

    public abstract void SetEmpty();

	  public abstract int GetWidth();

	  public abstract int GetHeight();

	  public abstract int Depth { set; }
  }
}

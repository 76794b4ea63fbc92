using UnityEngine;

/// <summary>
/// Base of the flow layouts. The children are laid out again every frame, so a child that is
/// shown, hidden or resized moves at once.
/// </summary>
public abstract class FlowLayout : MonoBehaviour
{
  public bool isTop;
  public bool isMiddle;
  public bool isBottom;
  public bool isLeft;
  public bool isCenter;
  public bool isRight;
  public RectOffset padding = new RectOffset();
  public float spacing;

  public abstract Vector2 SizeThatFits();

  protected abstract void UpdateLayout();

  void OnEnable()
  {
    UpdateLayout();
  }

  void Update()
  {
    UpdateLayout();
  }
}

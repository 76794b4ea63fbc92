// Stand-in for UnityEngine.EventSystems: pointer event data and the handler interfaces; no input module sends events.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Holds only these three values, as fields. Unity's PointerEventData has many more, such as
    /// delta and button.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
        public GameObject pointerDrag;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }

    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}

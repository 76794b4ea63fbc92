// Stand-in for UnityEngine.Rendering: SortingGroup holds its order; nothing is drawn.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}

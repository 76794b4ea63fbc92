using UnityEngine;

// Scene anchors for the table animations: cards fly out from the deal location.
public class ReferencePositions : MonoBehaviour
{
    public Transform dealLocation;
}

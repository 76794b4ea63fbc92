using UnityEngine;
using System.Collections;

public class PrizeWheelController : MonoBehaviour
{
    [SerializeField]
    private Transform wheelObject;

    private HingeJoint2D wheelJoint;

    private void Start()
    {
        // The wheel is turned only through this joint's motor, whose speed and torque come from
        // the component's own settings; this class just switches useMotor on and off.
        wheelJoint = wheelObject.GetComponent<HingeJoint2D>();
    }

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A ray of no length: only a collider under the click's point is the hit.
            RaycastHit2D hit = Physics2D.Raycast(mousePosition, Vector2.zero);
            if (hit && hit.collider.tag == "StartButton")
            {
                Debug.Log("Start");
                // Runs as a coroutine so the motor can stay on across frames while Update keeps
                // running.
                StartCoroutine(StartMotor());
            }
        }
    }

    private IEnumerator StartMotor()
    {
        wheelJoint.useMotor = true;
        // The motor drives the wheel for a random 1 to 1.2 seconds; after that the joint no longer
        // powers it.
        yield return new WaitForSeconds(Random.Range(1f, 1.2f));
        wheelJoint.useMotor = false;
    }
}

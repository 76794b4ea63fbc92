/*
 * Jitters the object every frame around the pose captured on enable, and puts that pose back on
 * disable.
 */
using UnityEngine;

public class ShakeGameObject : MonoBehaviour {

  private Vector3 startPosition;
  private Quaternion startRotation;

  [SerializeField]
  private float ShakeIntensity = .3f;

  private void OnEnable()
  {
    startPosition = transform.localPosition;
    startRotation = transform.rotation;
  }

  private void OnDisable()
  {
    transform.localPosition = startPosition;
    transform.rotation = startRotation;
  }

  // Update is called once per frame
  void Update () 
  {
    // Position moves up to ShakeIntensity away; each quaternion component shifts by up to a fifth
    // of it, so 0.06 at the default 0.3.
    transform.localPosition = startPosition + Random.insideUnitSphere * ShakeIntensity;
    transform.rotation = new Quaternion(
       startRotation.x + Random.Range (-ShakeIntensity, ShakeIntensity) * .2f,
       startRotation.y + Random.Range (-ShakeIntensity, ShakeIntensity) * .2f,
       startRotation.z + Random.Range (-ShakeIntensity, ShakeIntensity) * .2f,
       startRotation.w + Random.Range (-ShakeIntensity, ShakeIntensity) * .2f);
  }
}

/*
 * Sets the camera's depth of field each physics step. A sphere cast along the view finds the
 * nearest barrier, and its distance becomes the target focus distance, or 10 if nothing is hit
 * within 100 units. Target aperture and focal length are scaled from that distance and clamped,
 * then the current three are blended toward _target and written to this camera's own profile.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

[RequireComponent(typeof(PostProcessingBehaviour))]
public class Test : MonoBehaviour
{
	public LayerMask barrierMask;
    public float damping = 2f;
    public float distanceToAperture = 0.5f;
    public float distanceToFocalLength = 10f;
    
    const float minAperture = 0.1f;
    const float maxAperture = 11f;
   	
    const float minFocalLength = 1f;
    const float maxFocalLength = 300f;
    
    DepthOfFieldModel _dof;

    DepthOfFieldModel.Settings _current;
    DepthOfFieldModel.Settings _target;

    RaycastHit _hit;
    
    void Awake()
    {
        var behaviour = GetComponent<PostProcessingBehaviour>();
        // Cloning the profile keeps these edits from changing the shared profile asset or other
        // cameras that use it.
        behaviour.profile = Instantiate(behaviour.profile);
        _dof = behaviour.profile.depthOfField;
        _current = _dof.settings;
    }

    void FixedUpdate()
    {
        if(Physics.SphereCast(transform.position, minAperture, transform.forward, out _hit, 100f, barrierMask, QueryTriggerInteraction.Ignore))
        {
            _target.focusDistance = _hit.distance;
        }
        else
        {
            _target.focusDistance = 10f;
        }
	
        // For a hit at 4 units, aperture is 4 × 0.5 = 2 and focal length is 4 × 10 = 40. At 40
        // units, aperture 20 clamps to 11 and focal length 400 clamps to 300.
        _target.aperture = Mathf.Clamp(_target.focusDistance * distanceToAperture, minAperture, maxAperture);
        _target.focalLength = Mathf.Clamp(_target.focusDistance * distanceToFocalLength, minFocalLength, maxFocalLength);

        // Inside FixedUpdate, Time.deltaTime is the fixed step, so damping 2 with a 0.02 step
        // moves each value 4% of the way per call.
        float blend = damping * Time.deltaTime;

        _current.focusDistance = Mathf.Lerp(_current.focusDistance, _target.focusDistance, blend);
        _current.aperture = Mathf.Lerp(_current.aperture, _target.aperture, blend);
        _current.focalLength = Mathf.Lerp(_current.focalLength, _target.focalLength, blend);
        _dof.settings = _current;
    }
}

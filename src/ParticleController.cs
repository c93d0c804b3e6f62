using UnityEngine;

/// <summary>
/// Hands the player's slide velocity to the sand trail each frame, so the trail drifts with the
/// scrolling ground.
/// </summary>
public class ParticleController : MonoBehaviour
{
    public Vector3 velocity;
    public ParticleSystem trail;

    void Update()
    {
        var trailVelocity = trail.velocityOverLifetime;
        trailVelocity.y = velocity.y;
    }
}

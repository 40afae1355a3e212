/// <summary>
/// Compile-time tuning constants for a shot: the force range, the rate at which force builds up,
/// and weights for direction, camera, spin, height and torque.
/// </summary>
public static class BallConfig
{
    public const float minForce = 200;
    public const float maxForce = 750;
    public const float gainForceSpeed = 280;
    public const float horizontalShotDirectionInfluence = -0.1f;
    public const float cameraInfluence = 1.5f;
    public const float spinInfluence = 0.005f;
    public const float shotHeightInfluence = 0.7f;
    public const float shotHeightOffset = 0.3f;
    public const float horizontalTorqueAmount = 0.25f;
    public const float verticalTorqueAmount = 0.05f;
}

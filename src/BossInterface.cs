/// <summary>
/// What the runner, HUD and projectiles need from a boss.
/// </summary>
public interface BossInterface
{
    void OnCreation(GameEndlessRunner endlessRunner, int difficulty);
    void OnDestruction();
    void OnPause(bool pause);
    void ToggleDJMode(bool djModeOn);

    float CurrentHealthPercentage();
    UnityEngine.Transform GetProjectileTargetTransform();
    bool CanBeAttacked(int playerLane);
    void OnBecomeProjectileTarget();
    void OnHitByProjectile(Projectile projectile);
}

/// <summary>
/// What the level core asks of the difficulty balancer (TabTale.InterventionManager).
/// </summary>
public interface IInterventionManager
{
    void Init();
    bool ShouldBeIntervene();
    void MakeInterventionOnBeam();
    void MakeInterventionOnPowerupsSpawning();
    string GetLogString();
    void Update();
}

using System;

/// <summary>
/// The hints of ProgressionHinter and the factions whose fame unlocks them: the highest fame
/// among these factions is compared with each hint's requiredFame.
/// </summary>
[Serializable]
public class FameHint
{
    public Hint[] hints;
    public AICustomerPersona.Faction[] factions;
}

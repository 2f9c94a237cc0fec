/// <summary>
/// What an enemy and an NPC card see of a helper animal: its elixir cost and its damage.
/// </summary>
public interface INPCCharacter
{
    int Cost { get; }
    double Damage { get; }
}

/// <summary>
/// What the hero, the helpers, the weapons and the spawner see of an enemy.
/// </summary>
public interface IEnemyCharacter
{
    void Initialize(int id, string name, double health, bool canFly, double speed, double interval, double damage, double stopAt, bool canShoot, int coins, int elixierPoints);
    void EnableForHit();
    void ShowEffect(bool show = false);
    void HitEnemy(Weapon weapon);

    double Health { get; }
    bool CanFly { get; }
    double Damage { get; }
    int Coins { get; }
    int ElixierPoints { get; }
}

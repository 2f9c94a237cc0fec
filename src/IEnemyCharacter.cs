using UnityEngine;

/// <summary>
/// What the hero, the helpers, the weapons and the spawner see of an enemy.
/// </summary>
public interface IEnemyCharacter
{
    void Initialize(int id, string name, double health, bool canFly, double speed, double interval, double damage, double stopAt, bool canShoot, int coins, int elixierPoints);
    void EnableForHit();
    void ShowEffect(bool show = false);
    void HitEnemy(Weapon weapon);

    Collider2D CharCollider { get; }
    int Id { get; }
    float StopAt { get; }
    string Name { get; }
    double Health { get; }
    bool CanFly { get; }
    float Speed { get; }
    float Interval { get; }
    double Damage { get; }
    bool isImmortal { get; }
    int Signature { get; }
    string Version { get; }
    bool IsShooting { get; }
    int Coins { get; }
    int ElixierPoints { get; }
    string Extra { get; }
}

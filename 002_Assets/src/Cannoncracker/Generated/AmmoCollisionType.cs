/// <summary>
/// Four ammo collision kinds, with explicit values 0 to 3.
/// </summary>
public enum AmmoCollisionType
{
    Standard = 0,
    AmmoCollision = 1,
    ShieldCollision = 2,
    ShieldOffenseCollision = 3
}

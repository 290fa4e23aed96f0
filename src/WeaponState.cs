/// <summary>
/// The two weapon kinds; ExampleScene gives each enemy a rifle and a pistol.
/// </summary>
public enum WeaponState
{
    Pistol,
    Rifle
}

/// <summary>
/// Serializable pair of short map positions, X and Y.
/// </summary>
[System.Serializable]
public struct Coordinates
{
    public short posX;
    public short posY;

    public Coordinates(short p_posX, short p_posY)
    {
        this.posX = p_posX;
        this.posY = p_posY;
    }
}

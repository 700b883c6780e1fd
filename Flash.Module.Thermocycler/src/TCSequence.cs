namespace Flash.Module.Thermocycler
{
    /// <summary>
    /// Sequences of the thermocycler module (files <c>Config/Sequences/Thermocycler/*.sequence</c>).
    /// </summary>
    public enum TCSequence
    {
        Clamp,
        ClampCartridge,
        CoolingDown,
        Home,
        MoveToAvoidPlateCollision,
        ShortUnClamp,
        UnClamp
    }
}

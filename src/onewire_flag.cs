namespace ValteRo
{
    /// <summary>
    /// Values of Form1.OW_flag: 1 for the one-wire interface, 0 for RS485.
    /// </summary>
    internal static class onewire_flag
    {
        public const uint flag_1_wire = 1;

        public const uint flag_2_wire = 0;
    }
}

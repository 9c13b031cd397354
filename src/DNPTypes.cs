namespace SerialCommunication
{
    /// <summary>
    /// The data type byte of a frame and the first column of a CSV line: DNP3's object group
    /// numbers.
    /// </summary>
    public enum DATATYPE : byte
    {
        BINARY_INPUTS = 1,
        BINARY_OUTPUTS = 10,
        COUNTER_INPUTS = 20,
        ANALOG_INPUTS = 30,
        DNPdeadband = 34,
        ANALOG_OUTPUTS = 40
    }

    /// <summary>
    /// The command byte of a frame: DNP3's function codes.
    /// </summary>
    public enum COMMANDTYPE : byte
    {
        READ = 1,
        WRITE = 2
    }

    /// <summary>
    /// One 4-byte point entry of a frame.
    /// </summary>
    public struct DNP_DATA_STRUCT
    {
        public byte ClassType;
        public byte Point_Type;
        public byte Point_No;
        public byte Index;
    }
}

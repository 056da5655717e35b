/*
 * Holds the values of one progress callback for a device: percent done, current and average speed,
 * and which part of how many is being sent. Code outside the class can set the address but cannot
 * read it.
 */
namespace Zalrevel.BLE.DFU.Droid
{
    internal class DfuProgress
    {
        public DfuProgress(string deviceAddress, int percent, float speed, float avgSpeed, int currentPart, int partsTotal)
        {
            DeviceAddress = deviceAddress;
            Percent = percent;
            Speed = speed;
            AvgSpeed = avgSpeed;
            CurrentPart = currentPart;
            PartsTotal = partsTotal;
        }

        public string DeviceAddress { private get;  set; }

        public int PartsTotal { get; set; }

        public int CurrentPart { get; set; }

        public float AvgSpeed { get; set; }

        public float Speed { get; set; }

        public int Percent { get; set; }

        /// <summary>
        /// For example, Percent 42 in part 1 of 2 gives "42 % completed(1/2)".
        /// </summary>
        public override string ToString()
        {
            return $"{Percent} % completed({CurrentPart}/{PartsTotal})";
        }
    }
}

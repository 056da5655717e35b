/*
 * Decodes the two session result packets into read-only figures. Byte 0 of each packet is the
 * response type, so fields start at offset 1. Two-byte values are read with BitConverter in the
 * platform's byte order, and single bytes are taken as they are.
 */
using System;

namespace NeoNatalie.Live.Manikin.Models
{
    public class ManikinSessionSummary
    {
        public ManikinSessionSummary(byte[] firstResultPackage, byte[] secondResultPackage, bool hasSessionTimeout)
        {
            // First packet layout: 16-bit values at offsets 1, 3, 5 and 7, single bytes at 9 and
            // 10, 16-bit values at 11, 13 and 15, a byte at 17 and a 16-bit value at 18, so the
            // packet must be at least 20 bytes long.
            TotalTimeUsedInSession = BitConverter.ToUInt16(firstResultPackage, 1);
            VentilationTimeFirstMinute = BitConverter.ToUInt16(firstResultPackage, 3);
            NumberOfVentilationAttempts = BitConverter.ToUInt16(firstResultPackage, 5);
            NumberOfValidVentilations = BitConverter.ToUInt16(firstResultPackage, 7);
            PercentOfValidVentilations = firstResultPackage[9];
            VentilationRate = firstResultPackage[10];
            NumberOfTooLowPressureVentilationsFirstPhase = BitConverter.ToUInt16(firstResultPackage, 11);
            NumberOfTooHighPressureVentilationsSecondPhase = BitConverter.ToUInt16(firstResultPackage, 13);
            NumberOfTooLowPressureVentilationsSecondPhase = BitConverter.ToUInt16(firstResultPackage, 15);
            RatioOfVentilationsWithTooLowPressure = firstResultPackage[17];
            NumberOfVentilationAttemptsWithHeadTiltFail = BitConverter.ToUInt16(firstResultPackage, 18);
            RatioOfVentilationAttemptsWithoutHeadTilt = secondResultPackage[1];
            RatioOfVentilationTime = secondResultPackage[2];

            // SessionTimedOut stays null when the firmware lacks timeout status; otherwise it is
            // true only when byte 3 of the second packet equals 2.
            if (hasSessionTimeout)
                SessionTimedOut = secondResultPackage[3] == 2;
        }

        public ushort TotalTimeUsedInSession { get; }
        public ushort VentilationTimeFirstMinute { get; }
        public ushort NumberOfVentilationAttempts { get; }
        public ushort NumberOfValidVentilations { get; }
        public byte PercentOfValidVentilations { get; }
        public byte VentilationRate { get; }
        public ushort NumberOfTooLowPressureVentilationsFirstPhase { get; }
        public ushort NumberOfTooHighPressureVentilationsSecondPhase { get; }
        public ushort NumberOfTooLowPressureVentilationsSecondPhase { get; }
        public byte RatioOfVentilationsWithTooLowPressure { get; }
        public ushort NumberOfVentilationAttemptsWithHeadTiltFail { get; }
        public byte RatioOfVentilationAttemptsWithoutHeadTilt { get; }
        public byte RatioOfVentilationTime { get; }

        public bool? SessionTimedOut { get; }
    }
}

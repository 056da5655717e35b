/*
 * Builds a Version from the last four underscore-separated numbers of a file name, so
 * "fw_1_2_3_4.zip" gives 1.2.3.4.
 */
using System;
using System.Linq;

namespace NeoNatalie.Live.FirmwareUpdate
{
    public static class VersionParser
    {
        public static Version GetVersionFromFileName(string fileName)
        {
            // With fewer than four trailing numbers, int.Parse reaches a text part and throws.
            var segments = fileName
                .Replace(".zip", "")
                .Split('_')
                .Reverse()
                .Take(4)
                .Select(n => int.Parse(n))
                .Reverse();

            return new Version(string.Join(".", segments));
        }
    }
}

/*
 * Three API target choices; numbering starts at 1, so the default value 0 names no member.
 */
namespace NeoNatalie.Live.Controls
{
    public enum ApiType
    {
        Production = 1,
        Staging,
        Custom,
    }
}

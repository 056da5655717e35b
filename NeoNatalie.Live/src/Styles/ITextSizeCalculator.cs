/*
 * Platform hook that measures the rendered width and height of text at a given font size.
 */
namespace NeoNatalie.Live.Styles
{
    public interface ITextSizeCalculator
    {
        double CalculateWidth(string text, float fontSize);

        double CalculateHeight(string text, float fontSize);
    }
}

// Stand-in for the FFImageLoading.Transformations package: the transformations the app names. The stand-in
// phone draws no pixels, so each only says what it would do (its Key).
using System.Globalization;
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public string Key => "CircleTransformation";
    }

    public class RoundedTransformation : ITransformation
    {
        public double BorderSize { get; set; }

        public string BorderHexColor { get; set; }

        public string Key => string.Format(CultureInfo.InvariantCulture, "RoundedTransformation,borderSize={0},borderHexColor={1}", BorderSize, BorderHexColor);
    }
}

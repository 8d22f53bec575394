// Stand-in for the ImageMagickNET wrapper's CompositeOperator, which no registry serves: the one value ImageLabelFilter uses.
namespace ImageMagickNET
{
    public enum CompositeOperator
    {
        AtopCompositeOp
    }
}

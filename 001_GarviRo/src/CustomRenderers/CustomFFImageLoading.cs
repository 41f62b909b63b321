namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// The post image of the wall: FFImageLoading's cached image, loading its source as given (a
    /// web address), unlike CachedImage, which looks names up in the asset folder.
    /// </summary>
    public class CustomFFImageLoading : FFImageLoading.Forms.CachedImage
    {
    }
}

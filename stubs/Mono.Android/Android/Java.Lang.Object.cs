// Stand-in for Java.Lang.Object (part of the Mono.Android stand-in): the base of Android's objects.
namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}

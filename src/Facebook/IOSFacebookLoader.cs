/*
 * Supplies the iOS Facebook component, adding one if none exists yet.
 */
namespace Facebook
{
public class IOSFacebookLoader : global::FB.CompiledFacebookLoader
{
    protected override IFacebook fb { get { return FBComponentFactory.GetComponent<IOSFacebook>(FBComponentFactory.IfNotExist.AddNew); } }
}

}

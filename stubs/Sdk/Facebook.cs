// Stand-in for the Facebook Unity SDK: the callback handler interface the first commit's fragments extend.
namespace Facebook.Unity
{
	internal interface IFacebookCallbackHandler
	{
	}
}

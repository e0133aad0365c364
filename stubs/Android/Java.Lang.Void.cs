// Stand-in for Java.Lang.Void (Mono.Android): the empty result type of calls that return nothing.
namespace Java.Lang
{
	public partial class Void : Object
	{
	}
}

// Stand-in for Boo.Lang.Runtime: the scripts only name the namespace in a using directive.
namespace Boo.Lang.Runtime
{
	static class RuntimeServices
	{
	}
}

/*
 * Lists the kinds of alert action; Normal is the only member.
 */
namespace Dalvinia
{
	public enum AlertActionType
	{
		Normal
	}
}

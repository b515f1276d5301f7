/*
 * A ScriptableComponent that has a custom inspector in the editor; at run time it is the same.
 */
namespace CydaLin
{
	public class ScriptableComponentWithEditor : ScriptableComponent
	{
	}
}

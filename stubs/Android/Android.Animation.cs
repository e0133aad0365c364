// Stand-in for Android.Animation (ObjectAnimator, ArgbEvaluator): animations are inert.
namespace Android.Animation
{
	public partial interface ITypeEvaluator
	{
	}

	public partial class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator
	{
	}

	public sealed partial class ObjectAnimator : Java.Lang.Object
	{
		public static ObjectAnimator OfObject(Java.Lang.Object target, string propertyName, ITypeEvaluator evaluator, params Java.Lang.Object[] values)
		{
			return new ObjectAnimator();
		}

		public ObjectAnimator SetDuration(long duration) { return this; }

		/// <summary>
		/// Unlike Android's, this Start never animates the property.
		/// </summary>
		public void Start() { }
	}
}

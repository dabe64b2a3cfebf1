namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// A weak reference to an object of type T whose target can be read and replaced, so holding
	/// it does not keep the object alive.
	/// </summary>
	public class WeakReference<T> where T : class
	{
		private readonly System.WeakReference mReference;

		public WeakReference(T target)
		{
			mReference = new System.WeakReference(target);
		}

		public T Target
		{
			get { return mReference.Target as T; }
			set { mReference.Target = value; }
		}
	}
}

/*
 * A disposable base service: Dispose runs Unlink once, setting IsUnlinked first, and IsDisposed
 * guards against repeated calls. ToString marks disposed instances.
 */
using System;

namespace ELTENOR.Library
{
	public abstract class BaseService : BasicService, IDisposable
	{
		protected bool IsUnlinked { get; private set; }

		protected bool IsDisposed { get; private set; }

		protected abstract void Unlink();

		protected virtual void Dispose(bool disposing)
		{
			if(!IsDisposed)
			{
				if(disposing)
				{
					IsUnlinked = true;

					Unlink();
				}

				IsDisposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		public override string ToString()
		{
			return base.ToString() + (IsDisposed ? ", DISPOSED" : "");
		}
	}
}

/*
 * Carries the id of the layer to jump to; it is set once in the constructor and read-only
 * afterwards.
 */
using System;

namespace IrasBasic
{
	internal sealed class JumpToLayerEventArgs : EventArgs
	{
		private int _JumpToLayer;

		public int JumpToLayer
		{
			get
			{
				return this._JumpToLayer;
			}
			private set
			{
				this._JumpToLayer = value;
			}
		}

		public JumpToLayerEventArgs(int jumpToLayer)
		{
			this.JumpToLayer = jumpToLayer;
		}
	}
}

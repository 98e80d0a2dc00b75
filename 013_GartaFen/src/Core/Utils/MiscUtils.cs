/*
 * Runs a delegate with arguments on a control's thread. Each Invoke queues the call and then calls
 * Control.Invoke, which waits while ControlInvoke dequeues and runs the oldest queued call on that
 * thread.
 */
using System;
using System.Windows.Forms;

namespace GartaFen.Core.Utils
{
	public class MiscUtils
	{
		public MiscUtils()
		{
		}
		public delegate void MethodCallInvoker(object[] o); 
		
		public class ControlInvoker
		{
			private Control control;
			private System.Collections.Queue argumentInvokeList = new System.Collections.Queue();

			private class MethodCall
			{
				public MethodCallInvoker invoker;
				public object[] arguments;
				public MethodCall(MethodCallInvoker invoker, object[] arguments)
				{
					this.invoker = invoker;
					this.arguments = arguments;
				}
			}

			public ControlInvoker(Control control)
			{
				this.control = control;
			}

			public void Invoke(MethodCallInvoker invoker, params object[] arguments)
			{
				argumentInvokeList.Enqueue(new MethodCall(invoker, arguments));
				// Each enqueue is paired with exactly one ControlInvoke, and that ControlInvoke
				// dequeues one call.
				control.Invoke(new System.EventHandler(ControlInvoke));
			}

			private void ControlInvoke(object sender, System.EventArgs e)
			{
				MethodCall args = (MethodCall)argumentInvokeList.Dequeue();
				args.invoker(args.arguments);
			}
		}
	}
}

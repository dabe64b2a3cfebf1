using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("TALLENEX.Tests.UIThreadTestFramework", "TALLENEX.Tests")]

namespace TALLENEX.Tests
{
	/// <summary>
	/// Runs every test on one thread that makes the first control of the process and pumps its messages, as the
	/// program's own UI thread does. (Mono's WindowsFormsSynchronizationContext posts through a control made by the
	/// first thread that made a control, so a worker's completion reaches only that thread.)
	/// </summary>
	public class UIThreadTestFramework : XunitTestFramework
	{
		/// <summary>
		/// Pumps the test thread's messages, as the program's message loop does, until the condition holds or the time
		/// runs out; says whether it holds. (A wait that doesn't pump would hold back a worker's completion.)
		/// </summary>
		public static bool PumpUntil(Func<bool> condition, TimeSpan limit)
		{
			DateTime end = DateTime.Now + limit;
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return condition();
		}


		public UIThreadTestFramework(IMessageSink messageSink) : base(messageSink)
		{
		}

		protected override ITestFrameworkExecutor CreateExecutor(AssemblyName assemblyName)
		{
			return new Executor(assemblyName, SourceInformationProvider, DiagnosticMessageSink);
		}

		private class Executor : XunitTestFrameworkExecutor
		{
			public Executor(AssemblyName assemblyName, ISourceInformationProvider sourceInformationProvider, IMessageSink diagnosticMessageSink)
				: base(assemblyName, sourceInformationProvider, diagnosticMessageSink)
			{
			}

			protected override async void RunTestCases(IEnumerable<IXunitTestCase> testCases, IMessageSink executionMessageSink, ITestFrameworkExecutionOptions executionOptions)
			{
				using (AssemblyRunner runner = new AssemblyRunner(TestAssembly, testCases, DiagnosticMessageSink, executionMessageSink, executionOptions))
					await runner.RunAsync();
			}
		}

		private class AssemblyRunner : XunitTestAssemblyRunner
		{
			private static SynchronizationContext uiContext;

			public AssemblyRunner(ITestAssembly testAssembly, IEnumerable<IXunitTestCase> testCases, IMessageSink diagnosticMessageSink, IMessageSink executionMessageSink, ITestFrameworkExecutionOptions executionOptions)
				: base(testAssembly, testCases, diagnosticMessageSink, executionMessageSink, executionOptions)
			{
			}

			protected override Task<RunSummary> RunTestCollectionsAsync(IMessageBus messageBus, CancellationTokenSource cancellationTokenSource)
			{
				TaskCompletionSource<RunSummary> done = new TaskCompletionSource<RunSummary>(TaskCreationOptions.RunContinuationsAsynchronously);
				UIContext().Post(async state =>
				{
					try
					{
						done.SetResult(await base.RunTestCollectionsAsync(messageBus, cancellationTokenSource));
					}
					catch (Exception exception)
					{
						done.SetException(exception);
					}
				}, null);
				return done.Task;
			}

			/// <summary>The UI thread's context: the thread is started, makes its first control and runs its message loop.</summary>
			private static SynchronizationContext UIContext()
			{
				if (uiContext == null)
				{
					Exception error = null;
					using (ManualResetEventSlim ready = new ManualResetEventSlim())
					{
						Thread thread = new Thread(() =>
						{
							try
							{
								new Control().CreateControl();
								uiContext = new WindowsFormsSynchronizationContext();
								SynchronizationContext.SetSynchronizationContext(uiContext);
							}
							catch (Exception exception)
							{
								// The test host swallows what a thread throws: the run would wait here for ever.
								error = exception;
							}
							ready.Set();
							if (error == null)
								Application.Run();
						});
						thread.IsBackground = true;
						thread.SetApartmentState(ApartmentState.STA);
						thread.Start();
						ready.Wait();
					}
					if (error != null)
						throw new InvalidOperationException("The tests' UI thread could not start.", error);
				}
				return uiContext;
			}
		}
	}
}

/*
 * Checks that chat messages reach only handlers registered on the CHAT logger of the shared
 * LogContext. It also checks that verbose logging adds the level, context and calling method to
 * each message, and that a LoggerFactory hands out one logger per context.
 */
using System.Collections.Generic;
using Belvevik.Lumberjack;
using Xunit;

namespace Belvevik.Tests
{
	[Collection("Engine")]
	public class LumberjackTests
	{
		[Fact]
		public void MessageReachesOnlyTheHandlersOfItsContext()
		{
			var chat = new List<string>();
			var ui = new List<string>();
			// Handlers stay registered on the shared logger after this test, so each one keeps
			// only messages carrying this test's marker.
			LogContext.Instance.LoggerFactory.GetLogger(LogContextType.CHAT).Register((m, l, c) => { if (m.Contains("lj-only")) chat.Add(l + ":" + c + ":" + m); });
			LogContext.Instance.LoggerFactory.GetLogger(LogContextType.UI).Register((m, l, c) => { if (m.Contains("lj-only")) ui.Add(m); });
			// Saved so the finally block restores the process-wide flag for later tests.
			bool verbose = LogContext.Instance.VerboseLogging;
			try
			{
				LogContext.Instance.VerboseLogging = false;
				Logger.LogChat(LogLevel.WARN, "lj-only plain");
				Assert.Equal(new[] { "WARN:CHAT:lj-only plain" }, chat);

				LogContext.Instance.VerboseLogging = true;
				Logger.LogChat(LogLevel.ERROR, "lj-only verbose");
				Assert.Equal(2, chat.Count);
				Assert.StartsWith("ERROR:CHAT:[ERROR:CHAT] lj-only verbose [in ", chat[1]);
				Assert.Contains(nameof(MessageReachesOnlyTheHandlersOfItsContext), chat[1]);
				Assert.Empty(ui);
			}
			finally
			{
				LogContext.Instance.VerboseLogging = verbose;
			}
		}

		[Fact]
		public void FactoryKeepsOneLoggerPerContext()
		{
			var factory = new LoggerFactory();
			Assert.Same(factory.GetLogger(LogContextType.MODEL), factory.GetLogger(LogContextType.MODEL));
			Assert.NotSame(factory.GetLogger(LogContextType.MODEL), factory.GetLogger(LogContextType.COMMAND));
		}
	}
}

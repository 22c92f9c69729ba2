/*
 * A skip-tutorial request and its response, both carrying nothing but their fixed event ids.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Events
{
	public class SkipTutorialEvent : Event
	{
		public SkipTutorialEvent() : base("SKIP_TUTORIAL") {}
	}
	public class SkipTutorialResponseEvent : ResponseEvent
	{
		public SkipTutorialResponseEvent() : base("SKIP_TUTORIAL_RESPONSE") {}
	}

	
}

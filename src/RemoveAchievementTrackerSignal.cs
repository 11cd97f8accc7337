/*
 * Signal type that carries one AchievementTracker to its listeners when dispatched.
 */
using strange.extensions.signal.impl;

public class RemoveAchievementTrackerSignal : Signal<AchievementTracker>
{
}

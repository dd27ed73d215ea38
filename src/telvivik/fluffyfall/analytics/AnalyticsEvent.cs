/*
 * Abstract base for analytics events: each subclass supplies an event key and a map from value
 * names to values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.analytics {
	public abstract class AnalyticsEvent {
		public abstract string EventKey { get;}
		public abstract Dictionary<string, object> Values { get; }
	}
}

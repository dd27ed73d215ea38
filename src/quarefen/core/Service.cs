namespace quarefen.core {
	/// <summary>
	/// Base for custom services which are coded against this core. It's provided to guarantee a required polymorphism.
	/// </summary>
	public abstract class AbstractService {
		/// <summary>
		/// Protected constructor to guarantee custom services won't hide its Init() method and no other service can
		/// create another instance of this base class.
		/// </summary>
		protected AbstractService () { }

		/// <summary>
		/// Implicit casting from Service instance to it bool correspondent value.
		/// Checks if the instance is null (unloaded), which can be helpful when using messenger functionalities.
		/// </summary>
		/// <returns>The conversion.</returns>
		/// <param name="service">Service.</param>
		public static implicit operator bool (AbstractService service) {
			// Uses the reference comparison of a plain class, so any existing instance converts to
			// true.
			return service != null;
		}
	}

	/// <summary>
	/// Base for a custom Service when it doesn't need settings data.
	/// Service settings can be adjusted by the editor (depends on custom implementation) while the service is loaded only via
	/// code and games binaries.
	/// A Service subclassing this class MUST be instantiated via Services utility class.
	/// </summary>
	public abstract class Service : AbstractService {
		/// <summary>
		/// Main agent reference.
		/// </summary>
		protected Agent agent;

		/// <summary>
		/// Method called at the moment of initialization.
		/// </summary>
		protected abstract void DoInit ();

		/// <summary>
		/// Subclasses CANNOT override this contructor to guarantee that they cannot new explicitly. Instead, 
		/// they must go via Services.GetService to make sure that there won't be more than one instance of it.
		/// </summary>
		protected Service () {}

		/// <summary>
		/// Initializes the agent reference and calls DoInit. 
		/// Subclasses cannot override this method, however, they can override the DoInit protected method to have access to the agent at that point.
		/// </summary>
		public virtual void Init () {
			// The agent is assigned first so DoInit can already use it.
			agent = AgentManager.GetAgent ();
			DoInit ();
		}
	}

	/// <summary>
	/// Base for a custom Service that uses settings. Settings are selected on load by the Services helper.
	/// Service settings can be adjusted by the editor (depends on custom implementation) while the service is loaded only via
	/// code and games binaries.
	/// A Service subclassing this class MUST be instantiated via Services utility class.
	/// </summary>
	/// <typeparam name="SS">Service settings subclass type.</typeparam>
	public abstract class Service<SS> : Service where SS : ServiceSettings {
		/// <summary>
		/// Service settings reference.
		/// </summary>
		protected SS settings;

		/// <summary>
		/// Subclasses CANNOT override this contructor to guarantee that they cannot new explicitly. Instead, 
		/// they must go via Services.GetService to make sure that there won't be more than one instance of it.
		/// </summary>
		protected Service () {}

		/// <summary>
		/// Initializes the service settings reference and the agent reference.
		/// Subclasses cannot override this method, however, they can override the DoInit protected method to have access to the agent and settings at that point.
		/// </summary>
		public override void Init () {
			// Settings are fetched before base.Init so DoInit sees them; null when no enabled
			// settings of type SS exist.
			settings = Services.GetServiceSettings<SS> ();
			base.Init ();
		}

		/// <summary>
		/// Initializes the agent reference and the service settings reference (passed by the game code, not Services helper).
		/// Subclasses cannot override this method, however, they can override the DoInit protected method to have access to the agent and settings at that point.
		/// </summary>
		/// <param name="settings">Settings.</param>
		public void Init (SS settings) {
			// Caller-supplied settings bypass the enabled check done by
			// Services.GetServiceSettings.
			this.settings = settings;
			base.Init ();
		}
	}
}

using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace tests {
	/// <summary>
	/// Runs a test body in a fresh load context: the game, its stand-ins and the start are loaded anew, so the
	/// game's static state (singletons, services) starts empty for each test, as in a new process.
	/// </summary>
	public static class Isolated {
		/// <summary>A value handed from one isolated run to the next (such as a data folder for a second start).</summary>
		public static string Carried {
			get { return (string)AppDomain.CurrentDomain.GetData("tests.carried"); }
			set { AppDomain.CurrentDomain.SetData("tests.carried", value); }
		}

		public static void Run(Action body) {
			Context context = new Context();
			Assembly tests = context.LoadFromAssemblyPath(typeof(Isolated).Assembly.Location);
			MethodInfo method = body.Method;
			Type type = tests.GetType(method.DeclaringType.FullName, true);
			MethodInfo copy = type.GetMethod(method.Name, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			object target = copy.IsStatic ? null : Activator.CreateInstance(type, true);
			try {
				using (context.EnterContextualReflection()) {
					copy.Invoke(target, null);
				}
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>Loads the project's assemblies and its packages (the BinaryFormatter's too: it caches types) from the test folder; xunit and the framework are shared.</summary>
		class Context : AssemblyLoadContext {
			protected override Assembly Load(AssemblyName name) {
				string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
				if (name.Name.StartsWith("xunit") || name.Name.StartsWith("Microsoft") || !File.Exists(path)) {
					return null;
				}
				return LoadFromAssemblyPath(path);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace host {
	/// <summary>
	/// Plays the engine's part: boots the first scene and runs the commands, one a line (from standard input or a test):
	/// wait S · click NAME · press NAME · release NAME · drag DX DY S [NAME] · key NAME · pause · resume · screen · quit.
	/// </summary>
	public class Runner {
		public readonly Options Options;
		/// <summary>The run is over (quit command, Application.Quit or end of input).</summary>
		public bool Finished { get; private set; }
		/// <summary>The app is in the background (between pause and resume): no frame runs.</summary>
		public bool Paused { get; private set; }

		/// <summary>A fresh engine, the options applied to the stand-ins, the scene builders registered.</summary>
		public Runner(Options options) {
			Options = options;
			Engine.Reset();
			options.Apply();
			Scenes.Register();
		}

		public Runner() : this(new Options()) { }

		/// <summary>Loads the boot scene and runs its first frame.</summary>
		public void Boot() {
			SceneManager.LoadScene(Scenes.Boot);
			Engine.Step();
		}

		/// <summary>Runs the commands of the input, echoed as "> command", until quit; end of input quits. Returns the exit code.</summary>
		public int Run(TextReader input) {
			string line;
			while (!Finished && (line = input.ReadLine()) != null) {
				if (line.Trim().Length == 0) continue;
				Engine.Output.WriteLine("> " + line.Trim());
				Execute(line);
			}
			if (!Finished) Execute("quit");
			return 0;
		}

		/// <summary>Runs one command; returns what was printed meanwhile (it also goes to Engine.Output).</summary>
		public string Execute(string command) {
			TextWriter previous = Engine.Output;
			StringWriter captured = new StringWriter(CultureInfo.InvariantCulture);
			Engine.Output = new Tee(previous, captured);
			try {
				if (Finished) Print("the run is over");
				else Do(command.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
			} catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
				Print("bad command '" + command.Trim() + "': " + e.Message);
			} catch (Exception e) {
				Print("error in '" + command.Trim() + "': " + e);
			} finally {
				if (Engine.QuitRequested && !Finished) {
					Engine.Quit();
					Finished = true;
				}
				Engine.Output = previous;
			}
			return captured.ToString();
		}

		static void Print(string line) { Engine.Output.WriteLine(line); }
		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		void Do(string[] c) {
			if (c.Length == 0) return;
			if (Paused && c[0] != "resume" && c[0] != "quit" && c[0] != "screen") {
				Print("the app is paused: resume first");
				return;
			}
			switch (c[0]) {
				case "wait": Engine.Run(Number(c[1])); break;
				case "click": Click(c[1]); break;
				case "press": Press(c[1]); break;
				case "release": Release(); break;
				case "drag": Drag(Number(c[1]), Number(c[2]), Number(c[3]), c.Length > 4 ? c[4] : null); break;
				case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), c[1], true)); break;
				case "pause": Engine.SendApplicationPause(true); Paused = true; break;
				case "resume": Paused = false; Engine.SendApplicationPause(false); Engine.Step(); break;
				case "screen": PrintScreen(); break;
				case "quit":
					Engine.Quit();
					Finished = true;
					break;
				default: Print("unknown command: " + c[0]); break;
			}
		}

		/// <summary>The active object of that name, one the pointer can reach first.</summary>
		static GameObject Find(string name) {
			GameObject found = null;
			foreach (GameObject go in Engine.AllGameObjects) {
				if (go.name != name || !go.activeInHierarchy) continue;
				if (HostPointer.IsHittable(go)) return go;
				if (found == null) found = go;
			}
			return found;
		}

		static Vector2 PointOf(GameObject go) { Vector3 p = go.transform.position; return new Vector2(p.x, p.y); }

		void Click(string name) {
			foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>()) {
				if (b.name == name && b.enabled && b.IsInteractable() && HostPointer.IsHittable(b.gameObject)) {
					HostPointer.Click(b.gameObject);
					Engine.Step();
					return;
				}
			}
			Print("no active interactable button named " + name);
		}

		void Press(string name) {
			GameObject go = Find(name);
			if (go == null) { Print("no active object named " + name); return; }
			Vector2 at = PointOf(go);
			Input.SetMousePosition(at);
			Input.SetMouseButton(0, true);
			HostPointer.Press(go, at);
			Engine.Step();
		}

		void Release() {
			HostPointer.Release();
			Input.SetMouseButton(0, false);
			Engine.Step();
		}

		/// <summary>Holds the pointer on the object (the named one, else the last shown one with a drag handler, else the
		/// screen's middle), moves it by (dx, dy) pixels over the seconds, one step a frame, and lets go.</summary>
		void Drag(float dx, float dy, float seconds, string name) {
			GameObject target = name != null ? Find(name) : null;
			if (name != null && target == null) { Print("no active object named " + name); return; }
			if (target == null) {
				foreach (MonoBehaviour m in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) {
					if ((m is IDragHandler || m is IBeginDragHandler) && m.enabled && HostPointer.IsHittable(m.gameObject)) target = m.gameObject;
				}
			}
			Vector2 start = target != null ? PointOf(target) : new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
			Input.SetMousePosition(start);
			Input.SetMouseButton(0, true);
			if (target != null) HostPointer.Press(target, start);
			Engine.Step();
			int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
			for (int i = 1; i <= frames && !Engine.QuitRequested; i++) {
				Vector2 at = start + new Vector2(dx, dy) * (i / (float)frames);
				Input.SetMousePosition(at);
				HostPointer.MoveTo(at);
				Engine.Step();
			}
			HostPointer.Release();
			Input.SetMouseButton(0, false);
			Engine.Step();
		}

		void Key(KeyCode key) {
			Input.SetKey(key, true);
			Engine.Step();
			Input.SetKey(key, false);
			Engine.Step();
		}

		/// <summary>Each shown Canvas (a screen) by name, then its active buttons and its texts; a canvas inside it prints on its own.</summary>
		static void PrintScreen() {
			bool any = false;
			foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>()) {
				if (!canvas.enabled || !HostPointer.IsShown(canvas.gameObject)) continue;
				any = true;
				Print("screen " + canvas.name);
				List<string> lines = new List<string>();
				Describe(canvas.transform, canvas, lines);
				foreach (string l in lines) Print("  " + l);
			}
			if (!any) Print("no screen shown");
		}

		static void Describe(Transform t, Canvas canvas, List<string> lines) {
			GameObject go = t.gameObject;
			if (!go.activeSelf || !HostPointer.IsShown(go)) return;
			Canvas own = go.GetComponent<Canvas>();
			if (own != null && own != canvas) return;
			Button b = go.GetComponent<Button>();
			if (b != null && b.enabled) lines.Add("button " + go.name + (b.IsInteractable() ? "" : " (not interactable)"));
			Text text = go.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) lines.Add("text " + go.name + ": " + text.text.Replace("\n", " / "));
			for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i), canvas, lines);
		}

		/// <summary>Writes to two writers.</summary>
		sealed class Tee : TextWriter {
			readonly TextWriter a, b;
			public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
			public override Encoding Encoding { get { return a.Encoding; } }
			public override void Write(char value) { a.Write(value); b.Write(value); }
			public override void Write(string value) { a.Write(value); b.Write(value); }
			public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
			public override void Flush() { a.Flush(); b.Flush(); }
		}
	}
}

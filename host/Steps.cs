/*
 * Runs scripted player actions and reflective expressions against the running scenes. Run(lines)
 * feeds each line to Run(line), which installs the engine's main-thread synchronization context
 * around RunStep. RunStep handles keyword steps directly; otherwise it selects an optional @
 * target, then either assigns or evaluates a dotted path. Paths are resolved by EvaluateParts,
 * Member, GetMember and Call, and Convert turns argument text into values, evaluating it as a
 * nested expression when no literal fits. The _pointed field carries pointer state from
 * PointerClick to later mouse moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// Runs the user's steps, as the player's clicks and typing would:
    ///   scene NAME|INDEX          load a scene
    ///   frames N | wait SECONDS   run frames
    ///   key KEYCODE               hold a key down for the next frame
    ///   pick PATH                 the path that the next file dialog returns
    ///   click NAME                click the button named NAME (its listeners run, it becomes selected)
    ///   click NAME at X Y         a pointer click at screen point (X, Y) on the UI object NAME: its pointer handlers run
    ///   wheel NOTCHES [KEYCODE ...]  turn the mouse wheel (up is positive) for the next frame, with those keys held
    ///   mouse X Y                 move the pointer to screen point (X, Y)
    ///   Class.Method(args) [@ButtonName]   call a method of the scene's object (or a static one);
    ///                             the clicked button named ButtonName becomes the selected object
    ///   Class.field.path = VALUE [@Name]  set an input field's text, a toggle, a slider, a dropdown, or a value
    ///   ? Class.field.path        print a value
    /// Arguments are literals ("text", 12, 1.5, true, null, EnumMember) or expressions of this form.
    /// </summary>
    public class Steps
    {
        /// <summary>
        /// Frames run after every step that changes something. Program sets it from --frames and
        /// also runs this many frames after the last step.
        /// </summary>
        public int FramesAfterStep = 3;
        /// <summary>
        /// Every echo, result and error goes through here, so a caller can capture the output
        /// instead of printing it.
        /// </summary>
        public Action<string> Output = Console.WriteLine;
        /// <summary>
        /// Counts steps that threw. Program turns a non-zero count into exit code 1.
        /// </summary>
        public int Failures;
        // The object that the pointer went onto with a click, until a mouse move leaves it.
        GameObject _pointed;

        /// <summary>
        /// Types are searched in this order, so a game class wins over an engine class with the
        /// same simple name.
        /// </summary>
        static readonly Assembly[] Assemblies = { typeof(MainMenu).Assembly, typeof(GameObject).Assembly };
        /// <summary>
        /// FlattenHierarchy lets a path reach public and protected static members declared on a
        /// base class, not only those on the named type.
        /// </summary>
        static readonly BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        public void Run(IEnumerable<string> lines)
        {
            foreach (var raw in lines)
            {
                var line = raw.Trim();
                // Blank lines and lines starting with # are skipped before the quit check, so they
                // are never echoed.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                // Checked before each line, so once the game asks to quit, the remaining lines are
                // not run.
                if (Engine.QuitRequested) { Output("[Host] the game quit"); break; }
                Output("> " + line);
                // A failing step is reported and counted, and the script goes on with the next
                // line.
                try { Run(line); }
                catch (Exception e)
                {
                    Failures++;
                    // Methods run through reflection arrive wrapped in TargetInvocationException.
                    // Unwrapping shows the game's own exception and its stack.
                    var inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                    Output("[Step error] " + inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
                }
            }
        }

        public object Run(string line)
        {
            // Async handlers resume on the frame loop, as on Unity's main thread.
            var previous = System.Threading.SynchronizationContext.Current;
            // The previous context is restored in finally, even if the step throws, so nothing
            // outside the step keeps the engine's context.
            System.Threading.SynchronizationContext.SetSynchronizationContext(Engine.MainThreadContext);
            try { return RunStep(line); }
            finally { System.Threading.SynchronizationContext.SetSynchronizationContext(previous); }
        }

        object RunStep(string line)
        {
            // The keyword is the text before the first space. For example, "? Turns.instance"
            // gives "?" and rest "Turns.instance".
            var word = line.Split(' ')[0];
            var rest = line.Substring(word.Length).Trim();
            switch (word)
            {
                // Loading is followed by frames so the new scene's Awake/Start and first Updates
                // have run before the next step.
                case "scene": Engine.LoadScene(rest); Engine.RunFrames(FramesAfterStep); return null;
                case "frames": Engine.RunFrames(int.Parse(rest)); return null;
                case "wait": Engine.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); return null;
                case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest)); Engine.RunFrames(FramesAfterStep); return null;
                // Sets the paths without running frames; they are consumed only when the game next
                // opens a file dialog.
                case "pick": SimpleFileBrowser.FileBrowser.StandInNextPaths = new[] { rest }; return null;
                case "wheel":
                    var turn = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Engine.TurnWheel(float.Parse(turn[0], CultureInfo.InvariantCulture));
                    // Each extra word is parsed as a KeyCode and held together with the wheel turn
                    // during the frames that follow.
                    foreach (var held in turn.Skip(1)) Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), held));
                    Engine.RunFrames(FramesAfterStep);
                    return null;
                case "mouse": MoveMouse(Point(rest)); Engine.RunFrames(FramesAfterStep); return null;
                // This guarded case comes before the plain click. LastIndexOf lets the name itself
                // contain " at ": "Save at home at 10 20" targets "Save at home" at (10, 20).
                case "click" when rest.Contains(" at "):
                    var target = rest.Substring(0, rest.LastIndexOf(" at "));
                    // target.Length + 4 skips the " at " separator, leaving "X Y" for Point.
                    PointerClick(Engine.FindObject(target) ?? throw new ArgumentException("no object named " + target), Point(rest.Substring(target.Length + 4)));
                    Engine.RunFrames(FramesAfterStep);
                    return null;
                case "click":
                    var clicked = Engine.FindObject(rest) ?? throw new ArgumentException("no object named " + rest);
                    // Only the Button component receives the click, so a named object without one
                    // fails here with an exception.
                    clicked.GetComponent<UnityEngine.UI.Button>().OnPointerClick(new PointerEventData(EventSystem.current));
                    Engine.RunFrames(FramesAfterStep);
                    return null;
                case "?":
                    var value = Evaluate(rest);
                    Output("= " + Show(value));
                    return value;
            }
            // Only an @ outside quotes and brackets counts, and at > 0 rules out a line that
            // starts with @.
            int at = TopLevelIndex(line, '@');
            if (at > 0)
            {
                var name = line.Substring(at + 1).Trim();
                // A path under an existing object (a dropdown's item) is found there, as its blank objects hold it.
                int slash = name.IndexOf('/');
                // Tries the full name, then a path under its first segment (e.g. "Dropdown/Item 2"
                // finds "Item 2" under "Dropdown"). Failing both, a blank object with that name is
                // created so something is always selected.
                var button = Engine.FindObject(name) ?? (slash > 0 ? Engine.FindObject(name.Substring(0, slash))?.transform.Find(name.Substring(slash + 1))?.gameObject : null) ?? new GameObject(name);
                EventSystem.current.SetSelectedGameObject(button);
                line = line.Substring(0, at).Trim();
            }
            int eq = TopLevelIndex(line, '=');
            // Excludes "==": in "a == b", Split yields ["a ", "", " b"], eq is 2 and line[3] is
            // '=', so the line is evaluated instead of assigned.
            if (eq > 0 && line[eq + 1] != '=')
            {
                Assign(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                Engine.RunFrames(FramesAfterStep);
                return null;
            }
            var result = Evaluate(line);
            Engine.RunFrames(FramesAfterStep);
            return result;
        }

        static Vector2 Point(string xy)
        {
            // Needs at least two numbers, parsed with the invariant culture so "1.5" works
            // whatever the machine's locale; further numbers are ignored.
            var v = xy.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
            return new Vector2(v[0], v[1]);
        }

        /// <summary>
        /// The object's transform must be a RectTransform, i.e. a UI element, for the hit test.
        /// </summary>
        static bool IsOn(GameObject target, Vector2 point) => RectTransformUtility.RectangleContainsScreenPoint(target.transform as RectTransform, point);

        /// <summary>Moves the pointer; leaving the object that a click put it on, that object's exit handlers run.</summary>
        void MoveMouse(Vector2 point)
        {
            Engine.MousePosition = point;
            // Only an object entered by PointerClick is tracked; staying inside its rectangle
            // keeps it pointed and sends nothing.
            if (_pointed == null || IsOn(_pointed, point)) return;
            foreach (var h in _pointed.GetComponents<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData(EventSystem.current) { position = point });
            _pointed = null;
        }

        /// <summary>The pointer goes onto the object at that point (enter) and, a frame apart each, is pressed (down) and released (up, click), as the event system sends them.</summary>
        void PointerClick(GameObject target, Vector2 point)
        {
            // Refuses points outside the target's rectangle, so a script cannot click what the
            // player could not reach.
            if (!IsOn(target, point)) throw new ArgumentException(target.name + " is not at " + point);
            // Moving first lets a previously pointed object receive its exit before the new
            // target's enter.
            MoveMouse(point);
            var data = new PointerEventData(EventSystem.current) { position = point };
            // Enter handlers run only when the pointer was not already on this target, as with
            // consecutive clicks on one object.
            if (_pointed != target) foreach (var h in target.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
            _pointed = target;
            // One frame runs between enter and down, and another between down and up, so Updates
            // see each state.
            Engine.RunFrames(1);
            foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            Engine.RunFrames(1);
            foreach (var h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            // Up and click handlers are sent in the same frame, up first.
            foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        }

        /// <summary>Sets what the user would set: a UI control's value, or a plain member.</summary>
        public void Assign(string target, string valueText)
        {
            var parts = Split(target, '.');
            // All parts but the last are evaluated to the object that owns the member being set.
            object owner = parts.Count == 1 ? null : EvaluateParts(parts.Take(parts.Count - 1).ToList(), out _);
            var ownerType = owner?.GetType() ?? FindType(parts[0]);
            var last = parts[parts.Count - 1];
            // The member's current value is read so that a UI control can be set through its own
            // property rather than replaced.
            var current = parts.Count == 1 ? null : GetMember(owner, ownerType, last);
            // Checked in this order: for a Component with a writable text, isOn or value, the
            // first found is set. For example, "MainMenu.language_dropdown = 2" sets the
            // dropdown's value.
            foreach (var control in new[] { "text", "isOn", "value" })
            {
                var p = current?.GetType().GetProperty(control);
                if (current is Component && p != null && p.CanWrite)
                {
                    p.SetValue(current, Convert(valueText, p.PropertyType));
                    return;
                }
            }
            // Otherwise the member itself gets the converted value, trying a field before a
            // property.
            var field = ownerType.GetField(last, All);
            if (field != null) { field.SetValue(owner, Convert(valueText, field.FieldType)); return; }
            var prop = ownerType.GetProperty(last, All) ?? throw new MissingMemberException(ownerType.Name, last);
            prop.SetValue(owner, Convert(valueText, prop.PropertyType));
        }

        public object Evaluate(string expression) => EvaluateParts(Split(expression.Trim(), '.'), out _);

        object EvaluateParts(List<string> parts, out Type type)
        {
            int i = 0;
            type = null;
            object current = null;
            // The longest prefix that names a type (namespaces included) starts the path.
            for (int n = parts.Count; n >= 1 && type == null; n--)
            {
                // Prefixes are tried longest first: for "UnityEngine.Camera.main",
                // "UnityEngine.Camera" becomes the type and "main" the first member.
                var name = string.Join(".", parts.Take(n));
                // A prefix containing a call or an index cannot be a type name, so it is skipped.
                if (name.Contains("(") || name.Contains("[")) continue;
                type = FindType(name);
                if (type != null) i = n;
            }
            if (type == null) throw new ArgumentException("no class named " + parts[0]);
            // A component type starts from its instance in the loaded scenes; any other type
            // starts from null, so only its static members can follow.
            if (typeof(Component).IsAssignableFrom(type)) current = Engine.FindComponent(type);
            for (; i < parts.Count; i++)
            {
                // Each step looks members up on the runtime type of the current value, falling
                // back to the type when the value is null.
                var ownerType = current?.GetType() ?? type;
                current = Member(current, ownerType, parts[i]);
                type = current?.GetType() ?? typeof(object);
            }
            return current;
        }

        object Member(object owner, Type ownerType, string part)
        {
            string index = null;
            if (part.EndsWith("]"))
            {
                // Scans back from the last ']' to its matching '[' by bracket depth, so
                // "list[a[0]]" gives index "a[0]" and member "list".
                int depth = 0, br = part.Length - 1;
                for (; br >= 0; br--)
                {
                    if (part[br] == ']') depth++;
                    else if (part[br] == '[' && --depth == 0) break;
                }
                index = part.Substring(br + 1, part.Length - br - 2);
                part = part.Substring(0, br);
            }
            object value;
            int paren = part.IndexOf('(');
            if (paren > 0)
            {
                var name = part.Substring(0, paren);
                // The text between the parentheses is split on top-level commas, so commas inside
                // quotes or nested calls stay within one argument.
                var args = Split(part.Substring(paren + 1, part.Length - paren - 2), ',');
                // "Foo()" would otherwise pass one empty argument.
                if (args.Count == 1 && args[0].Trim().Length == 0) args.Clear();
                value = Call(owner, ownerType, name, args);
            }
            else value = GetMember(owner, ownerType, part);
            if (index == null) return value;
            // A multi-dimensional array takes comma-separated indices: "grid[2,3]" reads grid[2,
            // 3].
            if (value is Array grid && grid.Rank > 1) return grid.GetValue(index.Split(',').Select(x => int.Parse(x.Trim())).ToArray());
            if (value is IList list) return list[int.Parse(index)];
            // A dictionary key is converted to the dictionary's first generic argument, or kept as
            // a string if it has none.
            if (value is IDictionary dict) return dict[Convert(index, dict.GetType().GetGenericArguments().FirstOrDefault() ?? typeof(string))];
            throw new ArgumentException(part + " cannot be indexed");
        }

        static object GetMember(object owner, Type ownerType, string name)
        {
            var field = ownerType.GetField(name, All);
            if (field != null) return field.GetValue(field.IsStatic ? null : owner);
            var prop = ownerType.GetProperty(name, All);
            if (prop != null) return prop.GetValue(prop.GetMethod.IsStatic ? null : owner);
            throw new MissingMemberException(ownerType.Name, name);
        }

        object Call(object owner, Type ownerType, string name, List<string> args)
        {
            // Overloads are tried fewest parameters first, and generic definitions are excluded
            // since no type arguments can be supplied.
            var candidates = ownerType.GetMethods(All).Where(m => m.Name == name && !m.IsGenericMethodDefinition)
                .OrderBy(m => m.GetParameters().Length).ToList();
            if (candidates.Count == 0) throw new MissingMethodException(ownerType.Name, name);
            foreach (var method in candidates)
            {
                var ps = method.GetParameters();
                // A method is skipped if it takes fewer parameters than the arguments given, or if
                // a parameter beyond them is not optional.
                if (args.Count > ps.Length || ps.Skip(args.Count).Any(p => !p.IsOptional)) continue;
                var values = new object[ps.Length];
                bool ok = true;
                for (int k = 0; k < ps.Length && ok; k++)
                {
                    // Missing trailing arguments take the parameter's declared default.
                    if (k >= args.Count) { values[k] = ps[k].DefaultValue; continue; }
                    // A conversion failure rejects only this overload; the next candidate is
                    // tried.
                    try { values[k] = Convert(args[k].Trim(), ps[k].ParameterType); }
                    catch (Exception) { ok = false; }
                }
                // The first overload whose arguments all convert is invoked, even if a later one
                // would match more exactly.
                if (ok) return method.Invoke(method.IsStatic ? null : owner, values);
            }
            throw new ArgumentException("no form of " + ownerType.Name + "." + name + " takes (" + string.Join(", ", args) + ")");
        }

        /// <summary>A literal of the wanted type, else the value of an expression.</summary>
        public object Convert(string text, Type type)
        {
            // ref and out parameters are converted to their element type.
            if (type.IsByRef) type = type.GetElementType();
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            // "null" yields null for any target type, value types included.
            if (text == "null") return null;
            if (underlying == typeof(Type)) return FindType(text.Trim('"')) ?? throw new ArgumentException("no class named " + text);
            // Quotes are stripped. Strings and objects get the inner text; other types go on
            // parsing it, so "\"5\"" for an int gives 5.
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                var s = text.Substring(1, text.Length - 2);
                if (underlying == typeof(string) || underlying == typeof(object)) return s;
                text = s;
            }
            if (underlying.IsEnum)
            {
                // A qualified name such as "PaintMode.X" is reduced to the member after the last
                // dot before lookup.
                var member = text.Contains('.') ? text.Substring(text.LastIndexOf('.') + 1) : text;
                if (Enum.GetNames(underlying).Contains(member)) return Enum.Parse(underlying, member);
                // A number is taken as the enum's underlying value, even if no member has it.
                if (int.TryParse(text, out var n)) return Enum.ToObject(underlying, n);
            }
            // Unquoted text is a literal string unless its first segment names a type.
            if (underlying == typeof(string) && !LooksLikeExpression(text)) return text;
            if (underlying == typeof(bool) && bool.TryParse(text, out var b)) return b;
            // Numbers use the invariant culture. A FormatException falls through to expression
            // evaluation; other conversion errors propagate.
            if (underlying.IsPrimitive || underlying == typeof(decimal))
            {
                try { return System.Convert.ChangeType(text, underlying, CultureInfo.InvariantCulture); }
                catch (FormatException) { }
            }
            // Whatever is left is evaluated as a path, which can recurse back into Convert for its
            // own arguments.
            var value = Evaluate(text);
            if (value == null || type.IsInstanceOfType(value)) return value;
            // A value of another type is converted, for example an int member passed to a float
            // parameter.
            return System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }

        bool LooksLikeExpression(string text)
        {
            var head = Split(text, '.')[0];
            // "Turns.instance" counts as an expression because "Turns" is a type, while
            // "notes.txt" stays a string.
            return text.Contains('.') && FindType(head.Split('(')[0]) != null;
        }

        public static Type FindType(string name)
        {
            foreach (var asm in Assemblies)
            {
                // An exact full-name lookup comes first; otherwise a type matches by full name, or
                // by simple name only if it is public.
                var t = asm.GetType(name) ?? asm.GetTypes().FirstOrDefault(x => x.FullName == name || (x.Name == name && x.IsPublic));
                if (t != null) return t;
            }
            return null;
        }

        public static string Show(object value)
        {
            if (value == null) return "null";
            // Strings are checked before IEnumerable so they print as text, not as a list of
            // characters.
            if (value is string s) return s;
            if (value is UnityEngine.Object o) return o.name + " (" + o.GetType().Name + ")";
            if (value is IEnumerable e)
            {
                var items = e.Cast<object>().ToList();
                // Lists show their full count but only the first 30 items, each formatted by this
                // same method.
                return items.Count + " item(s): " + string.Join(", ", items.Take(30).Select(Show)) + (items.Count > 30 ? ", …" : "");
            }
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        static int TopLevelIndex(string text, char c)
        {
            var parts = Split(text, c);
            // Returns the length of the first top-level piece, which is the separator's position.
            // For "a.b = 3" and '=', this is 4.
            return parts.Count > 1 ? parts[0].Length : -1;
        }

        static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0; bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                // Quotes toggle a state that hides separators and brackets until the closing
                // quote.
                if (ch == '"') quoted = !quoted;
                else if (quoted) continue;
                else if (ch == '(' || ch == '[') depth++;
                else if (ch == ')' || ch == ']') depth--;
                else if (ch == separator && depth == 0)
                {
                    // A dot inside a number (1.5) is not a separator.
                    if (separator == '.' && i > start && char.IsDigit(text[i - 1]) && i + 1 < text.Length && char.IsDigit(text[i + 1]) && text.Substring(start, i - start).All(char.IsDigit)) continue;
                    // Separator found at depth zero: the piece before it is cut off, and the next
                    // one starts after it.
                    parts.Add(text.Substring(start, i - start)); start = i + 1;
                }
            }
            // The text after the last separator is always added, so a string without the separator
            // yields one part.
            parts.Add(text.Substring(start));
            return parts;
        }
    }
}

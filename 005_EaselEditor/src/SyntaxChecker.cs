/*
 * Checks the syntax of a whole script tree: the engine is reset, a ScriptWalker visits every
 * object from the static Mediascape, each object is registered with the manager and given to the
 * engine, then the engine compiles and its messages and result are wrapped in a SyntaxResult.
 */
using GartaFen.Core;
using GartaFen.Core.Interfaces;


namespace EaselEditor
{
	/// <summary>
	/// Summary description for SyntaxChecker.
	/// </summary>
	public class SyntaxChecker
	{
        /// <summary>
        /// Set on each CheckScript call so the walker callback can reach them; they keep the last
        /// call's values afterwards.
        /// </summary>
        private MediascapeManager _scriptManager = null;
        private IScriptingEngine _engine = null;

        public SyntaxChecker()
		{
		}

        public SyntaxResult CheckScript(MediascapeManager mediascapeManager, IScriptingEngine engine)
		{
            _scriptManager = mediascapeManager;
            _engine = engine;
            engine.ResetAll();
            ScriptWalker walker = new ScriptWalker();
            walker.ItemFound += new ScriptWalker.ItemEventHandler(WalkScript_All);
            // The walk starts from the static Mediascape; the mediascapeManager argument is used
            // only for registering objects.
            walker.WalkScript((IScriptObject)MediascapeManager.Mediascape);
            // Compile runs after the walk returns, so it sees the code of every visited object.
            ScriptMessage.MessageTypes result = engine.Compile();
            return new SyntaxResult(engine.Messages, result);
		}

        private void WalkScript_All(IScriptObject ob)
        {
            _scriptManager.RegisterScriptObjectWithScripter(ob);
            _engine.AddCodeForObject(ob);
        }

        public class SyntaxResult
        {
            public SyntaxResult(ScriptMessage[] messages, ScriptMessage.MessageTypes result)
            {
                _messages = messages;
                _result = result;
            }

            public ScriptMessage[] Messages
            {
                get { return _messages; }
            }

            public ScriptMessage.MessageTypes Result
            {
                get { return _result; }
            }

            private ScriptMessage.MessageTypes _result;

            /// <summary>
            /// The constructor always overwrites this default, even with a null array.
            /// </summary>
            private ScriptMessage[] _messages = new ScriptMessage[0];
        }

    }
}

using System;
using System.Reflection;

namespace GartaFen.Core
{
	/// <summary>
	/// This delegate is used to set up notification that
	/// methods have been invoked. Additional to assist in 
	/// debugging handlers and scripts.
	/// </summary>
	public delegate void MethodInvoked(object owner, MethodInfo method, params object[] parameters);

	/// <summary>
	/// An object that someone implements if they want to use it with the CustomScriptingProvider class
	/// </summary>
	public interface IScriptingEngine
	{
		/// <summary>
		/// Tells the ScriptingEngine to parse a object and pass any required code to
		/// the scripting engine.
		/// </summary>
		/// <param name="ob">The ScriptObject to be parsed.</param>
		void AddCodeForObject( GartaFen.Core.Interfaces.IScriptObject ob );

		/// <summary>
		/// Tells the ScriptingEngine to parse a single handler an pass any required code to
		/// the scripting engine.
		/// </summary>
		/// <param name="ob"></param>
		/// <param name="h"></param>
		void AddCodeForHandler( GartaFen.Core.Interfaces.IScriptObject ob, Handler h );

		/// <summary>
		/// Invokes a handler of the given type.
		/// </summary>
		/// <param name="ob">The ScriptObject to be called on</param>
		/// <param name="h">A handler defined in easelUI for all objects of this type</param>
		/// <param name="parameterValues">The values to pass to the handler</param>
		/// <returns></returns>
		ScriptMessage.MessageTypes RunHandler( GartaFen.Core.Interfaces.IScriptObject ob, Handler h, object[] parameterValues );

		/// <summary>
		/// Makes an instance of a specific type visible within the scripting environment.
		/// </summary>
		/// <param name="name">The name to give the instance (should be the same as in the ScriptObject class for future compatibility).</param>
		/// <param name="ob">The object to put into the scripting environment</param>
		void RegisterInstance( string name, object ob );

		/// <summary>
		/// Makes a complete class visible within the scripting engine.
		/// </summary>
		/// <param name="type">The System type of the class to make available.</param>
		void RegisterType( Type type );

		/// <summary>
		/// Resets just the code that controls objects to a blank state, but retains
		/// additional custom registered classes.
		/// </summary>
		void ResetCode();

		/// <summary>
		/// Resets the scripting engine to a completely blank state
		/// </summary>
		void ResetAll();
    
		/// <summary>
		/// Gets the code that is in the engine
		/// </summary>
		string Code { get; }

		/// <summary>
		/// Triggers a compile of all the code added via RegisterHandler.
		/// </summary>
		/// <returns></returns>
		ScriptMessage.MessageTypes Compile();

		/// <summary>
		/// Returns the error messages from the last Compile
		/// </summary>
		ScriptMessage[] Messages
		{
			// Filled by the last Compile call.
			get;
		}

		/// <summary>
		/// Returns the extra registered types from calling RegisterType
		/// </summary>
		Type[] AdditionalTypes { get; }

		/// <summary>
		/// We register this event when we reset the machine - it allows us to view all method calls (very
		/// useful for debuggign handlers and the scripting system).
		/// </summary>
		event MethodInvoked OnMethodInvoked;

		/// <summary>
		/// Reference to script example engine for scripting engine - we need the example code to create and evaluate examples from inside the library.
		/// </summary>
		IScriptExampleCodeProvider ScriptExampleCodeProvider
		{
			// Gives the library a way to build and evaluate example code for whichever language
			// the engine uses.
			get;
		}
	}

	/// <summary>
	/// This interface contains methods for generating script example code or verifying script code for a given programming language.
	/// </summary>
	public interface IScriptExampleCodeProvider
	{
		/// <summary>
		/// Returns example script code to set a property.
		/// </summary>
		/// <param name="objectName"></param>
		/// <param name="propertyName"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		string SetPropertyExample(string objectName, string propertyName, string value);

		/// <summary>
		/// Creates the script programming code to read a property
		/// </summary>
		/// <param name="objectName"></param>
		/// <param name="propertyName"></param>
		/// <param name="comparisonValue"></param>
		/// <returns></returns>
		string GetPropertyExample(string objectName, string propertyName, string comparisonValue);

		/// <summary>
		/// Generates example code to run a method
		/// </summary>
		/// <param name="objectName"></param>
		/// <param name="methodName"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		string RunMethodExample(string objectName, string methodName, ParameterInfo[] parameters);

		/// <summary>
		/// Creates valid script programming code to make a method call on an object - given the method name and a list of params.
		/// </summary>
		/// <param name="objectName">A string containing the name of the object</param>
		/// <param name="methodName">A string with the name of the method</param>
		/// <param name="parameters">An array of strings containing the values of the parameters.</param>
		/// <returns></returns>
		string RunMethod(string objectName, string methodName, string[] parameters );

		/// <summary>
		/// Called to generate an easel code for inserting code/intellisense.
		/// </summary>
		/// <param name="methodName"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		string IntellisenseInsertMethod(string methodName, ParameterInfo[] parameters);

		/// <summary>
		/// Generates example parameter.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		string MakeExampleParameter(Type type, string name);

		/// <summary>
		/// Returns a type description of a type
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		string GetTypeDisplayName(Type type);
	}
}

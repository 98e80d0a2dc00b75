/*
 * Lets a mediascape define a reusable script routine and run it with any arguments. Function owns
 * one handler whose single declared parameter is a FunctionParameters; Run and RunWithParams wrap
 * the arguments in one and invoke the handler. FunctionParameters gives script code typed access
 * to those arguments and converts between numeric types and strings. Failures become a default
 * value (an empty string, 0 or null), so a bad index or type does not throw into the script.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Attributes.Type;
using GartaFen.Media;
using System.Xml.Serialization;
using GartaFen.EditorLib;
using GartaFen.Core.Utils;
using GartaFen.State;
using GartaFen.Tools;

namespace GartaFen.Tools
{
    public class FunctionParameters
    {
        /// <summary>
        /// Never null after construction: a null input becomes an empty array, so a bad index
        /// raises IndexOutOfRangeException, which every getter handles.
        /// </summary>
        readonly object[] _parameters;

        public FunctionParameters(object[] parameters)
        {
            // make sure there's something there (doesn't matter if it's null or whatever)
            if (parameters == null) parameters = new object[0];

            // and remember them
            _parameters = parameters;
        }

        [Description("Returns the string at the given index. If anything goes wrong, an empty string will be returned")]
        public string GetStringAt(int index)
        {
            try
            {
                // A null entry makes ToString throw NullReferenceException, which lands in the
                // general catch and yields an empty string; any non-null value is returned as its
                // text, e.g. 42 gives "42".
                object o = _parameters[index];
                return o.ToString();
            }
            catch (IndexOutOfRangeException)
            {
                Tracer.Error("The index {0} is out-of-range, as there's only {1} parameters", index, _parameters.Length);
                return "";
            }
            catch (InvalidCastException)
            {
                Tracer.Error("The parameter at {0} is not a string, it's a {1}", index, _parameters[index].GetType().Name);
                return "";
            }
            catch (Exception ex)
            {
                Tracer.Error("Can't get the string at {0}. " + ex.Message);
                return "";
            }
        }

        [Description("Returns the integer (C# type int) at the given index. If anything goes wrong, 0 will be returned")]
        public int GetIntegerAt(int index)
        {
            try
            {
                object o = _parameters[index];
                // The numeric casts truncate toward zero: 2.9 gives 2 and -2.9 gives -2.
                if (o is float)
                {
                    return (int)((float)_parameters[index]);
                }
                else if (o is double)
                {
                    return (int)((double)_parameters[index]);
                }
                else if (o is short)
                {
                    return (int)((short)_parameters[index]);
                }
                else if (o is decimal)
                {
                    // A decimal outside the int range throws OverflowException, which the general
                    // catch turns into 0.
                    return (int)((decimal)_parameters[index]);
                }
                else if (o is string)
                {
                    // Whole-number text parses directly; other text is parsed as a double and
                    // truncated, so "3.7" gives 3, and unparsable text returns 0 with no log
                    // entry.
                    try
                    {
                        return int.Parse((string)o);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            return (int)double.Parse((string)o);
                        }
                        catch (Exception)
                        {
                            return 0;
                        }
                    }
                }
                // Boxed ints unbox here; another type, such as a boxed long, throws
                // InvalidCastException and returns 0, and a null entry ends in the general catch.
                return (int)(_parameters[index]);
            }
            catch (IndexOutOfRangeException)
            {
                Tracer.Error("The index {0} is out-of-range, as there's only {1} parameters", index, _parameters.Length);
                return 0;
            }
            catch (InvalidCastException)
            {
                Tracer.Error("The parameter at {0} is not an integer, it's a {1}", index, _parameters[index].GetType().Name);
                return 0;
            }
            catch (Exception ex)
            {
                Tracer.Error("Can't get the integer at {0}. " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Every failure, a null entry included, is logged and turned into 0 so script code can
        /// keep running.
        /// </summary>
        [Description("Returns the floating-point number (C# type double) at the given index. If anything goes wrong, 0 will be returned")]
        public double GetNumberAt(int index)
        {
            try
            {
                object o = _parameters[index];
                if (o is float)
                {
                    return (float)_parameters[index];
                }
                else if (o is int)
                {
                    return (int)_parameters[index];
                }
                else if (o is short)
                {
                    return (short)_parameters[index];
                }
                else if (o is decimal)
                {
                    // The decimal goes through float, so precision drops to about seven digits:
                    // 0.1m comes back as 0.100000001490116.
                    return (float)((decimal)_parameters[index]);
                }
                else if (o is string)
                {
                    try
                    {
                        return double.Parse((string)o);
                    }
                    catch (Exception)
                    {
                        // Text that does not parse gives 0 here with no log entry.
                        return 0;
                    }
                }
                // Boxed doubles unbox; other types such as a boxed long throw
                // InvalidCastException.
                return (double)_parameters[index];
            }
            catch (IndexOutOfRangeException)
            {
                Tracer.Error("The index {0} is out-of-range, as there's only {1} parameters", index, _parameters.Length);
                return 0;
            }
            catch (InvalidCastException)
            {
                // The logging is wrapped so that a failure while building the message still ends
                // in 0.
                try
                {
                    Tracer.Error("The parameter at {0} is not an number, it's a {1}", index, _parameters[index].GetType().Name);
                    return 0;
                }
                catch (Exception ex)
                {
                    Tracer.Error("Can't get the number at {0}. " + ex.Message);
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error("Can't get the number at {0}. " + ex.Message);
                return 0;
            }
        }

        [Description("Returns the object at the given index. If anything goes wrong, null will be returned.\r\nYou'll need to cast this object to the right type before you can do anything useful with it - e.g. (CircleRegion)Parameters.GetObjectAt(1)")]
        public object GetObjectAt(int index)
        {
            try
            {
                // Entries are returned as stored, so a null entry comes back as null with no log
                // entry, unlike an out-of-range index.
                object o = _parameters[index];
                return o;
            }
            catch (IndexOutOfRangeException)
            {
                Tracer.Error("Returning null as the index {0} is out-of-range, as there's only {1} parameters", index, _parameters.Length);
                return null;
            }
            catch (Exception ex)
            {
                Tracer.Error("Returning null as we can't get the object at {0}. " + ex.Message);
                return null;
            }
        }
    }

    [Description("Holds a set of commonly-used actions which can then be executed from other parts of the mediascape.")]
    [ProjectIcon("function.png")]
    public class Function : RenamableScriptObject
    {
        private readonly Handler _function;

        public Function()
        {
            _function = new Handler("Function");
            // Declares one argument named Parameters of type FunctionParameters, which is what
            // RunWithParams passes in.
            _function.Parameters = new Handler.Parameter[] { new Handler.Parameter("Parameters", typeof(FunctionParameters), "A list of parameters to this function. To get string (text) values out, use Parameters.GetStringAt(index),\r\n for numbers use Parameters.GetNumberAt(index) etc.") };
        }

        [Description("Runs the function, passing in parameters as you go.")]
        public void RunWithParams(params object[] args)
        {
            // RunWithParams(null) binds null to the params array itself; it is replaced by an
            // empty array so the script sees zero parameters.
            if (args == null) args = new object[0];
            _function.Invoke(this, new FunctionParameters(args));
        }

        [Description("Runs the function without passing any parameters")]
        public void Run()
        {
            // Goes through RunWithParams so both entry points invoke the handler the same way.
            RunWithParams(null);
        }

        [Browsable(false)]
        public Handler DoRun
        {
            get { return _function; }
            // Only the code is copied, so the handler keeps its name and its declared parameter.
            set { _function.Code = value.Code; }
        }
    }
}

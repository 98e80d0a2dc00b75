/*
 * Defines the script tools collection that holds reusable Function items, and its group type,
 * which lets functions be arranged into nested groups of the same kind.
 */
using System;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Attributes.Type;
using System.Drawing.Design;
using System.ComponentModel;


namespace GartaFen.Tools
{
    [
    ProjectIcon("functions.png"),
    Description("Functions are useful when you want to run the same piece of event script from multiple locations in your mediascape")
    ]
    public class Functions :
        BaseScriptCollection,
        ITools,
        IGroupCollection,
        INeedsAdditionalTypes
    {
        /// <summary>
        /// Items added to this collection are typed as Function.
        /// </summary>
        public override Type ItemType
        {
            get { return typeof(Function); }
        }

        [Browsable(false)]
        public Type GroupType
        {
            // Groups created in this collection are UserFunctionGroup, which names itself as its
            // own group type, so groups can nest.
            get { return typeof(UserFunctionGroup); }
        }

        public Type[] GetAdditionalTypes()
        {
            // FunctionParameters is reported as an extra type for INeedsAdditionalTypes.
            return new Type[] { typeof(FunctionParameters) };
        }
    }

    [Description("Contains a collection of functions. Useful for arrange your functions into collections of related functionality")]
    public class UserFunctionGroup : Group
    {
        /// <summary>
        /// Returning its own type lets a group hold more groups of the same kind, nested to any
        /// depth.
        /// </summary>
        public override Type GroupType
        {
            get { return typeof(UserFunctionGroup); }
        }

        public override Type ItemType
        {
            get
            {
                return typeof(Function);
            }
        }
    }
}

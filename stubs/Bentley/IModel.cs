// Stand-in for Bentley's i-model library (Bentley.IModel.Core and its MetaData and BusinessData
// parts) and the EC instance interfaces (Bentley.ECObjects.Instance), with the members that
// IModelImport calls. The library itself is not available here: IModel.Open refuses every file, so
// nothing past it is ever reached and no other member does any work.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Dynamic;
using Bentley.ECObjects.Instance;
using Bentley.GeometryNET.Common;
using Bentley.IModel.Core.BusinessData;
using Bentley.IModel.Core.MetaData;

namespace Bentley
{
    internal static class Unavailable
    {
        internal static NotSupportedException Library(string what)
        {
            return new NotSupportedException(what + ": the Bentley libraries are not available in this build");
        }
    }
}

namespace Bentley.IModel.Core
{
    public sealed class IModel
    {
        private IModel()
        {
        }

        /// <summary>Always refuses: i-model files can't be opened without Bentley's library.</summary>
        public static IModel Open(string fileName)
        {
            throw Unavailable.Library("The i-model \"" + fileName + "\" can't be opened");
        }

        public IEnumerable<Class> Classes
        {
            get { throw Unavailable.Library("IModel.Classes"); }
        }

        public IEnumerable<IModelElement> Elements
        {
            get { throw Unavailable.Library("IModel.Elements"); }
        }

        public void Close()
        {
        }
    }

    public interface IModelElement
    {
        IGeometry Geometry { get; }

        IEnumerable<Dynamics> Objects { get; }

        Color Color { get; }
    }
}

namespace Bentley.IModel.Core.MetaData
{
    public abstract class Class
    {
        public abstract string Name { get; }

        public abstract IEnumerable<Property> Properties { get; }
    }

    public abstract class Property
    {
        public abstract string Name { get; }

        public abstract Type CLRType { get; }
    }
}

namespace Bentley.IModel.Core.BusinessData
{
    /// <summary>The business data of an element: its class and its EC instance, readable as dynamic members.</summary>
    public abstract class Dynamics : DynamicObject
    {
        public abstract Class Class { get; }

        public abstract IECInstance ECInstance { get; }
    }
}

namespace Bentley.ECObjects.Instance
{
    public interface IECInstance
    {
        IECPropertyValue this[string propertyAccessString] { get; }
    }

    public interface IECPropertyValue
    {
        bool IsNull { get; }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace StruMIS.BIMReview.Interop.IFC
{
    /// <summary>
    /// The IFC schemas whose entities this library holds, one namespace each.
    /// </summary>
    public enum IfcSchema
    {
        IFC2X,
        IFC2X2,
        IFC2X3,
        IFC2X4
    }

    /// <summary>
    /// An IFC file read into the entity classes of its schema. Instances of types that the schema
    /// namespace does not hold are left out, and references to them read as null.
    /// </summary>
    public sealed class IfcFile
    {
        private static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, KeyValuePair<int, PropertyInfo>[]> sParameters = new Dictionary<Type, KeyValuePair<int, PropertyInfo>[]>();

        private readonly string mNamespace;
        private readonly Dictionary<int, StepEntity> mEntityMap = new Dictionary<int, StepEntity>();

        private IfcFile(StepFile stepFile)
        {
            Schema = GetSchema(stepFile);
            mNamespace = typeof(StepEntity).Namespace + "." + Schema + ".";
            Entities = new List<StepEntity>();

            // All entities are created before any attribute is set, so references resolve
            // whatever their order in the file.
            var records = new List<StepInstance>();
            foreach (var instance in stepFile.Instances)
            {
                Type type;
                if (instance.TypeName != null && (type = FindType(instance.TypeName)) != null &&
                    typeof(StepEntity).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    var entity = (StepEntity)Activator.CreateInstance(type);
                    entity.Number = instance.Number;
                    mEntityMap[instance.Number] = entity;
                    Entities.Add(entity);
                    records.Add(instance);
                }
            }
            for (int i = 0; i < records.Count; i++)
                SetParameters(Entities[i], records[i].Arguments);
        }

        /// <summary>
        /// The schema of the file.
        /// </summary>
        public IfcSchema Schema { get; private set; }

        /// <summary>
        /// The entities of the file, in the order of the file.
        /// </summary>
        public List<StepEntity> Entities { get; private set; }

        public static IfcFile Read(TextReader reader)
        {
            return new IfcFile(StepReader.Read(reader));
        }

        /// <summary>
        /// The schema that the FILE_SCHEMA header names. A schema that no namespace of this
        /// library holds is refused with a NotSupportedException.
        /// </summary>
        public static IfcSchema GetSchema(StepFile stepFile)
        {
            var names = stepFile.Schemas;
            var name = names.Count > 0 ? names[0].Trim().ToUpperInvariant() : string.Empty;
            switch (name)
            {
                case "IFC2X":
                case "IFC2X_FINAL":
                    return IfcSchema.IFC2X;
                case "IFC2X2":
                case "IFC2X2_FINAL":
                    return IfcSchema.IFC2X2;
                case "IFC2X3":
                    return IfcSchema.IFC2X3;
                case "IFC4":
                case "IFC2X4":
                    return IfcSchema.IFC2X4;
            }
            throw new NotSupportedException(string.Format("The IFC schema \"{0}\" is not supported.", names.Count > 0 ? names[0] : string.Empty));
        }

        /// <summary>
        /// The class or defined type of the schema namespace with the given name, whatever its
        /// case (files write IFCCARTESIANPOINT for IfcCartesianPoint); null when there is none.
        /// </summary>
        private Type FindType(string name)
        {
            var fullName = mNamespace + name;
            lock (sTypes)
            {
                Type type;
                if (!sTypes.TryGetValue(fullName, out type))
                {
                    type = typeof(StepEntity).Assembly.GetType(fullName, false, true);
                    if (type != null && (type.IsInterface || type.IsEnum))
                        type = null;
                    sTypes.Add(fullName, type);
                }
                return type;
            }
        }

        private static KeyValuePair<int, PropertyInfo>[] GetParameters(Type type)
        {
            lock (sParameters)
            {
                KeyValuePair<int, PropertyInfo>[] parameters;
                if (!sParameters.TryGetValue(type, out parameters))
                {
                    parameters = (from p in type.GetProperties()
                                  let a = (StepParameterAttribute)Attribute.GetCustomAttribute(p, typeof(StepParameterAttribute))
                                  where a != null
                                  select new KeyValuePair<int, PropertyInfo>(a.Index, p)).ToArray();
                    sParameters.Add(type, parameters);
                }
                return parameters;
            }
        }

        private void SetParameters(StepEntity entity, List<object> arguments)
        {
            foreach (var parameter in GetParameters(entity.GetType()))
            {
                if (parameter.Key >= arguments.Count)
                    continue;
                var value = ConvertValue(arguments[parameter.Key], parameter.Value.PropertyType);
                if (value != null)
                    parameter.Value.SetValue(entity, value, null);
            }
        }

        /// <summary>
        /// Turns a parsed STEP value into a value of the given type, or null when it is unset,
        /// derived, refers to an instance that was not read, or does not fit the type.
        /// </summary>
        private object ConvertValue(object raw, Type type)
        {
            if (raw == null || raw is StepDerived)
                return null;
            type = Nullable.GetUnderlyingType(type) ?? type;

            var typed = raw as StepTypedValue;
            if (typed != null)
            {
                var valueType = FindType(typed.TypeName);
                if (valueType != null && type.IsAssignableFrom(valueType) && valueType != type)
                    return ConvertValue(typed, valueType);
                return typed.Arguments.Count > 0 ? ConvertValue(typed.Arguments[0], type) : null;
            }

            if (type == typeof(string))
                return raw as string;
            if (type == typeof(double))
                return (raw is double || raw is long) ? (object)Convert.ToDouble(raw) : null;
            if (type == typeof(int))
                return (raw is double || raw is long) ? (object)Convert.ToInt32(raw) : null;
            if (type == typeof(bool))
            {
                var flag = raw as StepEnumeration;
                return flag != null && (flag.Name == "T" || flag.Name == "F") ? (object)(flag.Name == "T") : null;
            }
            if (type.IsEnum)
                return ConvertEnumeration(raw as StepEnumeration, type);
            if (type.IsArray)
                return ConvertList(raw as IList, type.GetElementType());
            if (type.IsValueType)
            {
                // a defined type: built from its underlying value
                var constructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1);
                if (constructor == null)
                    return null;
                var value = ConvertValue(raw, constructor.GetParameters()[0].ParameterType);
                return value != null ? constructor.Invoke(new[] { value }) : null;
            }
            var reference = raw as StepReference;
            if (reference != null)
            {
                StepEntity entity;
                if (mEntityMap.TryGetValue(reference.Number, out entity) && type.IsInstanceOfType(entity))
                    return entity;
            }
            return null;
        }

        private object ConvertList(IList raw, Type elementType)
        {
            if (raw == null)
                return null;
            var values = new ArrayList();
            foreach (var item in raw)
            {
                var value = ConvertValue(item, elementType);
                // Members that cannot be read are left out of entity lists; a list of values
                // keeps its positions.
                if (value != null || elementType.IsValueType)
                    values.Add(value ?? Activator.CreateInstance(elementType));
            }
            return values.ToArray(elementType);
        }

        private static object ConvertEnumeration(StepEnumeration raw, Type type)
        {
            if (raw == null)
                return null;
            if (Enum.IsDefined(type, raw.Name))
                return Enum.Parse(type, raw.Name);
            // A LOGICAL (.T., .F., .U.) goes to the member whose name ends in TRUE, FALSE or
            // UNKNOWN, as each schema spells its Logical enumeration differently.
            string word = raw.Name == "T" ? "TRUE" : raw.Name == "F" ? "FALSE" : raw.Name == "U" ? "UNKNOWN" : null;
            if (word != null)
            {
                foreach (var name in Enum.GetNames(type))
                    if (name.ToUpperInvariant().EndsWith(word))
                        return Enum.Parse(type, name);
            }
            return null;
        }
    }
}

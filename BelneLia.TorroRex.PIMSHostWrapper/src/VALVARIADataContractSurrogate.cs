/*
 * A serialization surrogate provider that does real work only when objects are serialized. The
 * other members return types, objects and declarations unchanged, or return null.
 * GetObjectToSerialize walks the object graph through public properties and replaces any writable
 * DateTime property that equals DateTime.MinValue with DateTime.MinValue.ToUniversalTime(). An
 * ObjectIDGenerator shared across the recursive walk records the objects already visited, so
 * shared or cyclic references are processed once and the walk ends. The object is changed in
 * place, and the same instance is returned.
 */
using System;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Reflection;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIADataContractSurrogate : ISerializationSurrogateProvider2
    {
        public object GetCustomDataToExport(Type clrType, Type dataContractType)
        {
            return null;
        }

        public object GetCustomDataToExport(MemberInfo memberInfo, Type dataContractType)
        {
            return null;
        }

        /// <summary>
        /// Types and deserialized objects pass through unchanged, so serialization sees no
        /// substitution.
        /// </summary>
        public Type GetSurrogateType(Type type)
        {
            return type;
        }

        public object GetDeserializedObject(object obj, Type targetType)
        {
            return obj;
        }

        public void GetKnownCustomDataTypes(Collection<Type> customDataTypes)
        {
        }

        public object GetObjectToSerialize(object obj, Type targetType)
        {
            if (obj == null)
            {
                return obj;
            }

            // The change is made to obj itself, so the caller's object keeps the adjusted dates
            // after serialization.
            SetDateTimePropertyToUtc(obj);

            return obj;
        }

        private void SetDateTimePropertyToUtc(object o)
        {
            // A new generator is made for each top-level object, so visited tracking lasts for one
            // serialization only.
            SetDateTimePropertyToUtc(o, new ObjectIDGenerator());
        }

        private void SetDateTimePropertyToUtc(object o, ObjectIDGenerator visited)
        {
            if (o == null)
            {
                return;
            }

            bool firstTime;
            // GetId gives an object an id the first time it is seen. A repeat means the object was
            // already walked, which stops cycles from recursing forever.
            visited.GetId(o, out firstTime);
            if (!firstTime)
            {
                return;
            }

            PropertyInfo[] propertyInfos = o.GetType().GetProperties();
            if ((propertyInfos == null) || (propertyInfos.Length == 0))
            {
                return;
            }

            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                // Example: a settable DateTime property equal to MinValue is replaced. A DateTime
                // property with any other value, or a read-only one, falls to the else branch,
                // where the DateTime check keeps it from being recursed into.
                if (propertyInfo.PropertyType == typeof(DateTime) && propertyInfo.CanWrite &&
                    (DateTime)propertyInfo.GetValue(o, null) == DateTime.MinValue)
                {
                    propertyInfo.SetValue(o, DateTime.MinValue.ToUniversalTime(), null);
                }
                else
                {
                    // Indexed properties are skipped, because GetValue with null index arguments
                    // cannot read them.
                    ParameterInfo[] index = propertyInfo.GetIndexParameters();
                    if (((index == null) || (index.Length == 0)) && propertyInfo.PropertyType != typeof(DateTime))
                    {
                        //just get properties without indexers.
                        object ovalue = propertyInfo.GetValue(o, null);
                        // Recurses into every non-indexed property value, including strings and
                        // collections; objects already visited are not walked again.
                        SetDateTimePropertyToUtc(ovalue, visited);
                    }
                }
            }
        }

        /// <summary>
        /// The import-side hooks add nothing to schema import: they return null or the declaration
        /// they were given.
        /// </summary>
        public Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
        {
            return null;
        }

        public CodeTypeDeclaration ProcessImportedType(CodeTypeDeclaration typeDeclaration, CodeCompileUnit compileUnit)
        {
            return typeDeclaration;
        }
    }
}

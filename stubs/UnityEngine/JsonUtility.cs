// Stand-in for Unity's JsonUtility (UnityEngine): Newtonsoft.Json with Unity's rule (public and [SerializeField] fields of serializable types, no nulls written).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldResolver()
		};

		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			var text = new StringWriter(CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(text))
			{
				JsonSerializer.Create(settings).Serialize(writer, obj);
			}
			return text.ToString();
		}

		class UnityFieldResolver : DefaultContractResolver
		{
			static readonly Assembly engine = typeof(Object).Assembly;

			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				// Fields holding engine objects are left out in this stub; Unity writes them as an
				// instance ID.
				return Serialization.SerializedFields(objectType)
					.Where(f => !typeof(Object).IsAssignableFrom(f.FieldType))
					.Where(f => !(f.DeclaringType.Assembly == engine && typeof(Object).IsAssignableFrom(f.DeclaringType)))
					.OrderBy(f => Depth(f.DeclaringType))
					.Cast<MemberInfo>().ToList();
			}

			static int Depth(Type t)
			{
				int depth = 0;
				for (; t != null; t = t.BaseType) depth++;
				return depth;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				var field = (FieldInfo)member;
				property.Readable = true;
				property.Ignored = false;
				property.ValueProvider = new BlankingValueProvider(field);
				return property;
			}
		}

		// Unity writes no nulls: a null string is "", a null list empty, a null class a fresh one.
		class BlankingValueProvider : IValueProvider
		{
			readonly FieldInfo field;

			public BlankingValueProvider(FieldInfo field)
			{
				this.field = field;
			}

			public object GetValue(object target)
			{
				return field.GetValue(target) ?? Blank(field.FieldType, field.DeclaringType);
			}

			public void SetValue(object target, object value)
			{
				field.SetValue(target, value);
			}

			static object Blank(Type type, Type owner)
			{
				if (type == typeof(string)) return "";
				if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
				if (typeof(IList).IsAssignableFrom(type)) return Activator.CreateInstance(type);
				if (type.IsAssignableFrom(owner) || type.GetConstructor(Type.EmptyTypes) == null) return null;
				return Activator.CreateInstance(type);
			}
		}
	}
}

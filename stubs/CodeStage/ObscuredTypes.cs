// Replacement for the anti-cheat library's obscured types (CodeStage.AntiCheat.ObscuredTypes): plain values, no obfuscation.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
	{
		public int value;

		public static implicit operator ObscuredInt(int value) => new ObscuredInt { value = value };
		public static implicit operator int(ObscuredInt obscured) => obscured.value;
		public static ObscuredInt operator ++(ObscuredInt obscured) => obscured.value + 1;
		public static ObscuredInt operator --(ObscuredInt obscured) => obscured.value - 1;

		public bool Equals(ObscuredInt other) => value == other.value;
		public override bool Equals(object obj) => obj is ObscuredInt other && Equals(other);
		public override int GetHashCode() => value.GetHashCode();
		public int CompareTo(ObscuredInt other) => value.CompareTo(other.value);
		public override string ToString() => value.ToString();
	}

	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>
	{
		public float value;

		public static implicit operator ObscuredFloat(float value) => new ObscuredFloat { value = value };
		public static implicit operator float(ObscuredFloat obscured) => obscured.value;

		public bool Equals(ObscuredFloat other) => value.Equals(other.value);
		public override bool Equals(object obj) => obj is ObscuredFloat other && Equals(other);
		public override int GetHashCode() => value.GetHashCode();
		public int CompareTo(ObscuredFloat other) => value.CompareTo(other.value);
		public override string ToString() => value.ToString();
	}

	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		public bool value;

		public static implicit operator ObscuredBool(bool value) => new ObscuredBool { value = value };
		public static implicit operator bool(ObscuredBool obscured) => obscured.value;

		public bool Equals(ObscuredBool other) => value == other.value;
		public override bool Equals(object obj) => obj is ObscuredBool other && Equals(other);
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
	}

	// A value type like the others: == compares the text (with ObscuredStrings, strings and null); an unset one holds null.
	[Serializable]
	public struct ObscuredString : IEquatable<ObscuredString>
	{
		public string value;

		public static implicit operator ObscuredString(string value) => new ObscuredString { value = value };
		public static implicit operator string(ObscuredString obscured) => obscured.value;
		public static bool operator ==(ObscuredString a, ObscuredString b) => string.Equals(a.value, b.value);
		public static bool operator !=(ObscuredString a, ObscuredString b) => !string.Equals(a.value, b.value);

		public bool Equals(ObscuredString other) => string.Equals(value, other.value);
		public override bool Equals(object obj) => obj is ObscuredString other && Equals(other);
		public override int GetHashCode() => value == null ? 0 : value.GetHashCode();
		public override string ToString() => value;
	}
}

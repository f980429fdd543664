namespace BellaVia.Storage {

using System;

/// <summary>
/// Numeric value of a resource type; object and blob resource types are built from it.
/// </summary>
public enum ResourceTypeValue : ushort {
    /// <summary>
    /// Plain data blob.
    /// </summary>
    Data = 1,
    /// <summary>
    /// Object that stands for a sandbox.
    /// </summary>
    Sandbox = 2
}

/// <summary>
/// Type of a relation between two objects.
/// </summary>
public enum RelationTypeValue {
    /// <summary>
    /// The other object is the parent of the object.
    /// </summary>
    Parent = 0
}

/// <summary>
/// Access mode of a sandbox.
/// </summary>
public enum SandboxModeValue {
    /// <summary>
    /// Read-only access.
    /// </summary>
    Read = 0,
    /// <summary>
    /// Same as Read.
    /// </summary>
    ReadOnly = Read,
    /// <summary>
    /// Read and write access.
    /// </summary>
    Write = 1,
    /// <summary>
    /// Same as Write.
    /// </summary>
    ReadWriteAccess = Write
}

/// <summary>
/// Type of a sandbox.
/// </summary>
public enum SandboxTypeValue {
    /// <summary>
    /// Ordinary sandbox.
    /// </summary>
    Standard = 0,
    /// <summary>
    /// Sandbox that records a checkpoint.
    /// </summary>
    Checkpoint = 1
}

/// <summary>
/// Resource type of an object; immutable.
/// </summary>
public sealed class ObjectResourceType : IEquatable<ObjectResourceType>, IComparable<ObjectResourceType> {
    private readonly ushort m_Value;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="value">Resource type value.</param>
    public ObjectResourceType(ResourceTypeValue value) {
        m_Value = (ushort)value;
    }

    /// <summary>
    /// Numeric value of the resource type.
    /// </summary>
    public ushort Value {
        get { return m_Value; }
    }

    public bool Equals(ObjectResourceType other) {
        return !ReferenceEquals(other, null) && m_Value == other.m_Value;
    }

    public override bool Equals(object obj) {
        return Equals(obj as ObjectResourceType);
    }

    public override int GetHashCode() {
        return m_Value;
    }

    public int CompareTo(ObjectResourceType other) {
        return ReferenceEquals(other, null) ? 1 : m_Value.CompareTo(other.m_Value);
    }

    public override string ToString() {
        return m_Value.ToString();
    }

    public static bool operator ==(ObjectResourceType left, ObjectResourceType right) {
        return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
    }

    public static bool operator !=(ObjectResourceType left, ObjectResourceType right) {
        return !(left == right);
    }
}

/// <summary>
/// Resource type of a blob of an object; immutable.
/// </summary>
public sealed class BlobResourceType : IEquatable<BlobResourceType>, IComparable<BlobResourceType> {
    private readonly ushort m_Value;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="value">Resource type value.</param>
    public BlobResourceType(ResourceTypeValue value) {
        m_Value = (ushort)value;
    }

    /// <summary>
    /// Numeric value of the resource type.
    /// </summary>
    public ushort Value {
        get { return m_Value; }
    }

    public bool Equals(BlobResourceType other) {
        return !ReferenceEquals(other, null) && m_Value == other.m_Value;
    }

    public override bool Equals(object obj) {
        return Equals(obj as BlobResourceType);
    }

    public override int GetHashCode() {
        return m_Value;
    }

    public int CompareTo(BlobResourceType other) {
        return ReferenceEquals(other, null) ? 1 : m_Value.CompareTo(other.m_Value);
    }

    public override string ToString() {
        return m_Value.ToString();
    }

    public static bool operator ==(BlobResourceType left, BlobResourceType right) {
        return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
    }

    public static bool operator !=(BlobResourceType left, BlobResourceType right) {
        return !(left == right);
    }
}

} // namespace BellaVia.Storage

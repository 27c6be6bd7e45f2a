/*
 * Declares enums for how code uses a collection, which condition an assertion tests, and which
 * implicit-use kinds and targets apply. The flag enums are meant to be combined with bitwise OR.
 */
using System;

namespace FileClouder.Annotations {
  /// <summary>
  /// Indicates how method, constructor invocation or property access 
  /// over collection type affects the contents of the collection.
  /// </summary>
  [Flags]
  public enum CollectionAccessType {
    /// <summary>Method does not use or modify content of the collection.</summary>
    None = 0,

    /// <summary>Method only reads content of the collection but does not modify it.</summary>
    Read = 1,

    /// <summary>Method can change content of the collection but does not add new elements.</summary>
    ModifyExistingContent = 2,

    /// <summary>Method can add new elements to the collection.</summary>
    UpdatedContent = ModifyExistingContent | 4,
  }

  /// <summary>
  /// Defines the target of a conditional assertion.
  /// </summary>
  public enum AssertionConditionType {
    /// <summary>
    /// The condition is <c>true</c>.
    /// </summary>
    IS_TRUE = 0,
    /// <summary>
    /// The condition is <c>false</c>.
    /// </summary>
    IS_FALSE = 1,
    /// <summary>
    /// The condition is <c>null</c>.
    /// </summary>
    IS_NULL = 2,
    /// <summary>
    /// The condition is not <c>null</c>.
    /// </summary>
    IS_NOT_NULL = 3,
  }

  [Flags]
  public enum ImplicitUseKindFlags {
    /// <summary>
    /// Default combines the first three flags, 1 | 2 | 4 = 7, and leaves out
    /// InstantiatedNoFixedConstructorSignature (8).
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8
  }

  [Flags]
  public enum ImplicitUseTargetFlags {
    Default = Itself,
    Itself = 1,
    Members = 2,

    WithInheritors = 4,

    /// <summary>
    /// WithMembers is Itself | Members = 1 | 2 = 3. WithInheritors (4) is not part of Default,
    /// which is Itself alone (1).
    /// </summary>
    WithMembers = Itself | Members
  }
}

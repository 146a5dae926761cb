namespace LanlaZa.Transcoders.RensazaGeometry.Enums
{
    using System;

    /// <summary>
    /// Position 1, normal 2: a flag is set when that property is present; All is 3 when both are.
    /// </summary>
    [global::System.Flags]
    internal enum VertexNullableProperties : byte
    {
        None = 0,
        Position = 1 << 0,
        Normal = 1 << 1,
        All = Position | Normal
    }
}

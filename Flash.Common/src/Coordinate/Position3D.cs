/*
 * Holds a mutable X, Y, Z position and tests whether two positions lie within a tolerance on every
 * axis.
 */
using System;

namespace Flash.Common.Coordinate;

public sealed class Position3D
{
	public Position3D()
	{
	}

	public Position3D(double x, double y, double z)
	{
		X = x;
		Y = y;
		Z = z;
	}

	public double X { get; set; }
	public double Y { get; set; }
	public double Z { get; set; }
	public override string ToString() => $"X: {X}, Y: {Y}, Z: {Z}";

	/// <summary>
	/// Bounds are inclusive: with tolerance 0.5, X of 1 and 1.5 still match.
	/// </summary>
	public bool AreEqual(Position3D position, double tolerance)
	{
		var xEquals = Math.Abs(X - position.X) <= tolerance;
		var yEquals = Math.Abs(Y - position.Y) <= tolerance;
		var zEquals = Math.Abs(Z - position.Z) <= tolerance;
		return xEquals && yEquals && zEquals;
	}
}

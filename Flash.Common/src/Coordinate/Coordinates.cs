/*
 * Stores a point as a map from axis to value, in which both the set of axes and the order they
 * were added belong to the point. Arithmetic runs through protected generic helpers that build a
 * fresh instance with new T(), so derived types can reuse them and the inputs are left unchanged.
 * The operators and the Add, Subtract and Scale methods are thin wrappers over these helpers. Text
 * conversion writes and reads "Axis=value" lists, and the XML members write one element per axis
 * and read them back through the same string-based setter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.CompilerServices;
using System.Globalization;


namespace Flash.Common.Coordinate;


/// <summary>
/// Generic coordinate handling class, can be used for any number and/or types of axes
/// It's capabilities can be inherited and extended for more specific types in derived classes
/// </summary>
[Serializable]
public class Coordinates : IStringConvertible, IXmlSerializable
{
    /// <summary>
    /// Selects the sign applied to the offset in PerformOperation; subtraction adds the negated
    /// offset.
    /// </summary>
    protected enum MathOperation
    {
        Add,
        Subtract,
    }

    /// <summary>
    /// Only axes present as keys belong to the point, and the order of the keys is the order seen
    /// by Axes, ToString and WriteXml.
    /// </summary>
    private Dictionary<Axis, double> coordinates = new Dictionary<Axis, double>();


    #region constructors
    public Coordinates()
    {
    }

    /// <summary>
    /// Every listed axis starts at 0, and a repeated axis is stored once.
    /// </summary>
    public Coordinates(IList<Axis> axes)
    {
        BuildAxes(axes);
    }

    /// <summary>
    /// Every element must be an Axis, or the cast throws an InvalidCastException.
    /// </summary>
    public Coordinates(IList axes)
    {
        BuildAxes(axes.Cast<Axis>().ToList());
    }

    /// <summary>
    /// Axes are created at 0 before their values are set, so a repeated axis such as (X, 1, X, 2)
    /// yields a single X of 2.
    /// </summary>
    public Coordinates(Axis a1, double v1, Axis a2, double v2)
        : this()
    {
        Axis[] axes = { a1, a2 };
        BuildAxes(axes);
        SetCoordinate(a1, v1);
        SetCoordinate(a2, v2);
    }

    public Coordinates(Axis a1, double v1, Axis a2, double v2, Axis a3, double v3)
        : this()
    {
        Axis[] axes = { a1, a2, a3 };
        BuildAxes(axes);
        SetCoordinate(a1, v1);
        SetCoordinate(a2, v2);
        SetCoordinate(a3, v3);
    }

    public Coordinates(Axis a1, double v1, Axis a2, double v2, Axis a3, double v3, Axis a4, double v4)
        : this()
    {
        Axis[] axes = { a1, a2, a3, a4 };
        BuildAxes(axes);
        SetCoordinate(a1, v1);
        SetCoordinate(a2, v2);
        SetCoordinate(a3, v3);
        SetCoordinate(a4, v4);
    }

    /// <summary>
    /// The keys are copied into a new map, so later changes to the argument dictionary do not
    /// affect this point.
    /// </summary>
    public Coordinates(Dictionary<Axis, double> axisList)
    {
        BuildAxes(axisList.Keys.ToArray());
        foreach (var axis in axisList.Keys)
        {
            SetCoordinate(axis, axisList[axis]);
        }
    }
    #endregion
    

    #region operators
    /// <summary>
    /// object.Equals returns true for the same reference or two nulls, false when one side is null,
    /// and otherwise calls the override, so neither operand is dereferenced when null.
    /// </summary>
    public static bool operator ==(Coordinates left, Coordinates right)
    {
        return object.Equals(left, right);
    }

    public static bool operator !=(Coordinates left, Coordinates right)
    {
        return !object.Equals(left, right);
    }

    public static Coordinates operator +(Coordinates pt, Coordinates offset)
    {
        return PerformOperation(pt, offset, MathOperation.Add);
    }

    /// <summary>
    /// Dividing by 0 multiplies by positive infinity, so every value becomes an infinity, or NaN
    /// where it was 0.
    /// </summary>
    public static Coordinates operator /(Coordinates pt, double factor)
    {
        return Scale(pt, 1 / factor);
    }

    public static Coordinates operator *(Coordinates pt, double factor)
    {
        return Scale(pt, factor);
    }

    public static Coordinates operator -(Coordinates pt, Coordinates offset)
    {
        return PerformOperation(pt, offset, MathOperation.Subtract);
    }

    public static Coordinates operator -(Coordinates pt)
    {
        return Negate(pt);
    }


    public double this[Axis axis]
    {
        // Reading an axis the point lacks throws KeyNotFoundException, while writing one adds it.
        get { return coordinates[axis]; }
        set { SetCoordinate(axis, value); }
    }
    #endregion

    #region equality
    public override bool Equals(Object obj)
    {
        if (!(obj is Coordinates))
        {
            return false;
        }

        return Equals(this, obj as Coordinates);
    }

    /// <summary>
    /// Sums the values truncated to int, so equal points always give equal hashes; for example
    /// X=1.9, Y=2.2 gives 1 + 2 = 3.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = 0;
        foreach (var c in coordinates.Values)
        {
            hashCode += (int)c;
        }

        return hashCode;
    }
    #endregion

    public override string ToString()
    {
        return ((IStringConvertible)this).ConvertToString();
    }

    public static Coordinates OriginXYZ
    {
        // A new instance is built on every access, so changing the returned point never changes
        // later ones.
        get { return new Coordinates(Axis.X, 0, Axis.Y, 0, Axis.Z, 0); }
    }

    public IList<Axis> Axes
    {
        // Returns a new list each time, so adding to or removing from it leaves the point
        // unchanged.
        get { return coordinates.Keys.ToList(); }
    }

    public int NumAxes
    {
        get { return coordinates.Count; }
    }


    #region protected static generic functions
    /// <summary>
    /// Because the result comes from new T(), a derived type keeps its own type in the copy.
    /// </summary>
    protected static T Copy<T>(T point)
        where T : Coordinates, new()
    {
        if (point == null)
        {
            return null;
        }

        T result = new T();
        foreach (var axis in point.coordinates.Keys)
        {
            result.coordinates[axis] = point.coordinates[axis];
        }

        return result;
    }


    /// <summary>
    /// Points match only with the same axis count and exactly equal values on each axis; axis order
    /// is ignored and there is no tolerance.
    /// </summary>
    protected static bool Equals<T>(T point1, T point2)
        where T : Coordinates, new()
    {
        if (point1 == null && point2 == null)
        {
            return true;
        }
        else if (point1 == null)
        {
            return false;
        }
        else if (point2 == null)
        {
            return false;
        }
        else if (point1.Axes.Count != point2.Axes.Count)
        {
            return false;
        }

        foreach (Axis axis in point1.Axes)
        {
            if (!point2.HasAxis(axis))
            {
                return false;
            }

            if (point1[axis] != point2[axis])
            {
                return false;
            }
        }

        return true;
    }


    protected static T Negate<T>(T point)
        where T : Coordinates, new()
    {
        if (point == null)
        {
            return null;
        }

        T result = new T();
        foreach (var axis in point.coordinates.Keys)
        {
            result.coordinates[axis] = -point.coordinates[axis];
        }

        return result;
    }


    /// <summary>
    /// The result holds only the offset's axes: an axis missing from point counts as 0, and an axis
    /// only in point is dropped. For example, {X=1, Y=2} minus {X=3, Z=1} gives {X=-2, Z=-1}. A
    /// null point with Subtract returns the negated offset, and a null offset returns a copy of
    /// point.
    /// </summary>
    protected static T PerformOperation<T>(T point, T offset, MathOperation op)
        where T : Coordinates, new()
    {
        if (point == null && offset == null)
        {
            return null;
        }
        else if (point == null)
        {
            if (op == MathOperation.Subtract)
            {
                return Negate(offset);
            }
            else
            {
                return Copy(offset);
            }
        }
        else if (offset == null)
        {
            return Copy(point);
        }

        T result = new T();

        foreach (Axis axis in offset.Axes)
        {
            double val = 0;
            if (point.HasAxis(axis))
            {
                val = point[axis];
            }

            double theOffset = offset[axis];
            if (op == MathOperation.Subtract)
            {
                theOffset = theOffset * -1;
            }

            result[axis] = val + theOffset;
        }

        return result;
    }


    protected static T Scale<T>(T point, double factor)
        where T : Coordinates, new()
    {
        if (point == null)
        {
            return null;
        }

        T result = new T();
        foreach (var axis in point.coordinates.Keys)
        {
            result.coordinates[axis] = point.coordinates[axis] * factor;
        }

        return result;
    }
    #endregion

    #region public methods
    public Coordinates Add(Coordinates p)
    {
        return PerformOperation(this, p, MathOperation.Add);
    }

    /// <summary>
    /// T is inferred as Coordinates here, so the copy is a plain Coordinates even when called on a
    /// derived instance.
    /// </summary>
    public object Clone()
    {
        return Copy(this);
    }

    public static Coordinates CreateXYZ(double x, double y, double z)
    {
        return new Coordinates(Axis.X, x, Axis.Y, y, Axis.Z, z);
    }

    public XmlSchema GetSchema()
    {
        return null;
    }

    public bool HasAxis(Axis axis)
    {
        return coordinates.ContainsKey(axis);
    }

    /// <summary>
    /// Re-order the coordinates in Rho, Y, X, Z axis to convert from the Cartesian coordinate system to Thru-Mask coordinate system
    /// </summary>
    public void OrderRYXZ()
    {
        // Axes other than R, Y, X and Z are dropped; the fresh map receives the kept axes in the
        // new order.
        Dictionary<Axis, double> orderedCoordinate = new();

        if (coordinates.ContainsKey(Axis.R))
        {
            orderedCoordinate.Add(Axis.R, coordinates[Axis.R]);
        }
        if (coordinates.ContainsKey(Axis.Y))
        {
            orderedCoordinate.Add(Axis.Y, coordinates[Axis.Y]);
        }
        if (coordinates.ContainsKey(Axis.X))
        {
            orderedCoordinate.Add(Axis.X, coordinates[Axis.X]);
        }
        if (coordinates.ContainsKey(Axis.Z))
        {
            orderedCoordinate.Add(Axis.Z, coordinates[Axis.Z]);
        }

        coordinates = orderedCoordinate;
    }

    /// <summary>
    /// Re-order the coordinates in Rho, Z, X, Y axis to convert from the Cartesian coordinate system to Thru-Mask coordinate system when Air Hockey is enabled.
    /// </summary>
    public void OrderRZXY()
    {
        Dictionary<Axis, double> orderedCoordinate = new();

        if (coordinates.ContainsKey(Axis.R))
        {
            orderedCoordinate.Add(Axis.R, coordinates[Axis.R]);
        }
        if (coordinates.ContainsKey(Axis.Z))
        {
            orderedCoordinate.Add(Axis.Z, coordinates[Axis.Z]);
        }
        if (coordinates.ContainsKey(Axis.X))
        {
            orderedCoordinate.Add(Axis.X, coordinates[Axis.X]);
        }
        if (coordinates.ContainsKey(Axis.Y))
        {
            orderedCoordinate.Add(Axis.Y, coordinates[Axis.Y]);
        }

        coordinates = orderedCoordinate;
    }

    /// <summary>
    /// Input that does not fit either accepted form throws, so no partly filled point is returned.
    /// </summary>
    public static Coordinates Parse(string text)
    {
        Coordinates theCoordinates = new Coordinates();
        ((IStringConvertible)theCoordinates).ConvertFromString(text);
        return theCoordinates;
    }

    /// <summary>
    /// The wrapper start tag is consumed first, then each child element name is parsed as an axis
    /// and its text as a value until the wrapper end tag is reached. Axes already present in this
    /// point are kept and overwritten only when read again.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        bool isEmpty = reader.IsEmptyElement;
        reader.ReadStartElement();
        if (isEmpty)
        {
            return;
        }

        while (reader.NodeType != XmlNodeType.EndElement)
        {
            SetCoordinate(reader.Name, reader.ReadElementString());
        }

        reader.ReadEndElement();
    }

    public Coordinates Scale(double factor)
    {
        return Scale(this, factor);
    }

    public Coordinates Subtract(Coordinates p)
    {
        return PerformOperation(this, p, MathOperation.Subtract);
    }

    /// <summary>
    /// Makes sure we only have selected target axes, and all of them
    /// </summary>
    public Coordinates TrimToAxes(IList<Axis> targetAxes)
    {
        // Starts with every target axis at 0 and copies only the values this point has. For
        // example, {X=1, Y=2} trimmed to [X, Z] gives {X=1, Z=0}.
        Coordinates returnPoint = new Coordinates(targetAxes);
        foreach (Axis axis in Axes)
        {
            if (targetAxes.Contains(axis))
            {
                returnPoint[axis] = this[axis];
            }
        }

        return returnPoint;
    }

    public void WriteXml(XmlWriter writer)
    {
        foreach (var axis in Axes)
        {
            // The value is written with the current culture, which matches ParseToDouble, so a
            // written point reads back under the same culture.
            writer.WriteElementString(Enum.GetName(typeof(Axis), axis), "", this[axis].ToString());
        }
    }
    #endregion

    public double ParseToDouble(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            throw new FormatException("Cannot convert empty string to double type.");
        }

        // Uses the current culture, so decimal and group separators depend on the thread's
        // settings.
        if (double.TryParse(value, out var result))
        {
            return result;
        }
        else
        {
            throw new FormatException($"Failed to convert to double type, \"{value}\" is not a correct number format.");
        }
    }

    #region private methods
    private void BuildAxes(IList<Axis> axes)
    {
        foreach (var axis in axes)
        {
            // A duplicate axis just writes 0 over the same key.
            SetCoordinate(axis, 0);
        }
    }
    #endregion

    void IStringConvertible.ConvertFromString(string text)
    {
        // Input containing "VALUE" is rejected before any axis is set.
        if (text.Contains("VALUE"))
        {
            throw new ApplicationException("Trying to convert an XML value from inside another XML value: " + text);
        }

        string[] strList = text.Split(',');

        //If an even number of parameters exist, assume they are alternating axis-value pairs
        if (strList.Length % 2 == 0 && !text.Contains("="))
        {
            for (int i = 0; i < strList.Length; i += 2)
            {
                SetCoordinate(strList[i], strList[i + 1]);
            }
        }

        else //The more common technique (X=0.1, Y=0.2, Z=0.3)
        {
            foreach (string coord in strList)
            {
                // Axis names are parsed ignoring case, so "x=1" works, while an unknown name makes
                // Enum.Parse throw an ArgumentException.
                string[] pair = coord.Trim().Split('=');

                if (pair.Length != 2)
                {
                    throw new FormatException(GetType().Name + " must be comma separated in the form {Axis=Offset}*");
                }

                SetCoordinateInvariant(pair[0], pair[1]);
            }
        }
    }

    string IStringConvertible.ConvertToString()
    {
        StringBuilder sb = new StringBuilder();
        IList<Axis> axes = coordinates.Keys.ToList();

        for (int i = 0; i < axes.Count; i++)
        {
            Axis axis = axes[i];
            sb.Append(axis);
            sb.Append("=");
            // Values are rounded to three places, so 1.23456 prints as "X=1.235" and parsing the
            // text back does not restore the exact value.
            sb.Append(Math.Round(this[axis], 3).ToString(CultureInfo.InvariantCulture));

            if (i < axes.Count - 1)
            {
                sb.Append(", ");
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Synchronized locks on this instance for the write; the generic helpers fill their results'
    /// maps directly, without this method.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void SetCoordinate(Axis axis, double val)
    {
        coordinates[axis] = val;
    }

    private void SetCoordinate(string axisValue, string offsetValue)
    {
        Axis axis = (Axis)Enum.Parse(typeof(Axis), axisValue, true);
        var offset = ParseToDouble(offsetValue);
        SetCoordinate(axis, offset);
    }

    private void SetCoordinateInvariant(string axisValue, string offsetValue)
    {
        Axis axis = (Axis)Enum.Parse(typeof(Axis), axisValue, true);
        if (!double.TryParse(offsetValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var offset))
        {
            throw new FormatException($"Failed to convert to double type, \"{offsetValue}\" is not a correct number format.");
        }

        SetCoordinate(axis, offset);
    }
}

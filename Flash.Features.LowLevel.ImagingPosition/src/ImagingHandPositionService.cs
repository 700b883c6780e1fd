using Flash.Common.Coordinate;
using Flash.Features.LowLevel.ImagingPosition.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.ImagingPosition;

/// <summary>
/// Maps plate positions to hand positions with the plane (hand = a * plateX + b * plateY + c, for X, Y
/// and Z each) that fits the taught corners of the hand camera tuning best (least squares).
/// </summary>
public sealed class ImagingHandPositionService : IImagingHandPositionService, IHandCameraTuningService
{
    private readonly ICacheService _cacheService;
    private readonly ICSWLogger _logger;
    private readonly object _sync = new();
    private double[][] _coefficients;

    public ImagingHandPositionService(ICacheService cacheService, ICSWLogger logger)
    {
        _cacheService = cacheService;
        _logger = logger;
    }

    public Position3D GetImagingPos(Position3D wellPositionAtPlate, bool recalculateMatrix)
    {
        double[][] coefficients;
        lock (_sync)
        {
            if (recalculateMatrix || _coefficients == null)
            {
                _coefficients = Fit();
            }

            coefficients = _coefficients;
        }

        double Apply(double[] c) => c[0] * wellPositionAtPlate.X + c[1] * wellPositionAtPlate.Y + c[2];
        return new Position3D(Apply(coefficients[0]), Apply(coefficients[1]), Apply(coefficients[2]));
    }

    public void ReCalculateTransformationMatrix()
    {
        lock (_sync)
        {
            _coefficients = Fit();
        }
    }

    private double[][] Fit()
    {
        var corners = _cacheService.GetHandCameraTuningConfigJson().WellCorners.Values.ToList();
        if (corners.Count < 3)
        {
            throw new InvalidOperationException($"Hand camera tuning has {corners.Count} taught corners, at least 3 are needed.");
        }

        _logger.LogInfo($"Imaging position mapping from {corners.Count} corners.");
        return new[]
        {
            FitPlane(corners.Select(c => (c.PlateX, c.PlateY, c.HandX)).ToList()),
            FitPlane(corners.Select(c => (c.PlateX, c.PlateY, c.HandY)).ToList()),
            FitPlane(corners.Select(c => (c.PlateX, c.PlateY, c.HandZ)).ToList())
        };
    }

    private static double[] FitPlane(IReadOnlyList<(double X, double Y, double V)> points)
    {
        // normal equations of v = a*x + b*y + c
        var m = new double[3, 4];
        foreach (var (x, y, v) in points)
        {
            var row = new[] { x, y, 1.0 };
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++)
                {
                    m[i, j] += row[i] * row[j];
                }

                m[i, 3] += row[i] * v;
            }
        }

        // Gauss-Jordan elimination with partial pivoting
        for (var col = 0; col < 3; col++)
        {
            var pivot = col;
            for (var r = col + 1; r < 3; r++)
            {
                if (Math.Abs(m[r, col]) > Math.Abs(m[pivot, col]))
                {
                    pivot = r;
                }
            }

            if (Math.Abs(m[pivot, col]) < 1e-12)
            {
                throw new InvalidOperationException("Hand camera tuning corners lie on one line.");
            }

            for (var k = 0; k < 4; k++)
            {
                (m[col, k], m[pivot, k]) = (m[pivot, k], m[col, k]);
            }

            for (var r = 0; r < 3; r++)
            {
                if (r == col)
                {
                    continue;
                }

                var factor = m[r, col] / m[col, col];
                for (var k = col; k < 4; k++)
                {
                    m[r, k] -= factor * m[col, k];
                }
            }
        }

        return new[] { m[0, 3] / m[0, 0], m[1, 3] / m[1, 1], m[2, 3] / m[2, 2] };
    }
}

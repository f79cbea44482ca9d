/*
 * Describes a Bezier segment by two control points and an end point; no start point is stored in
 * the struct.
 */
using System;
using GameUtils.Math;

using Vector2 = GameUtils.Math.Vector2;
using Matrix = GameUtils.Math.Matrix2x3;

namespace GameUtils.Graphics
{
    public struct Bezier
    {
        public Vector2 ControlPoint1 { get; set; }
        public Vector2 ControlPoint2 { get; set; }
        public Vector2 EndPoint { get; set; }
    }
}

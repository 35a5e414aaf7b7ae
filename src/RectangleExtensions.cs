using Microsoft.Xna.Framework;
using System;

namespace FendaLin
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// Calculates the signed depth of intersection between two rectangles.
        /// </summary>
        /// <param name="rectA">The target rectangle.</param>
        /// <param name="rectB">The other rectangle.</param>
        /// <returns>Vector2 which is the depth of intersection.</returns>
        public static Vector2 GetIntersectionDepth(this Rectangle rectA, Rectangle rectB)
        {
            // Float halves keep half-pixel centres for odd sizes.
            float halfWidthA = rectA.Width/2.0f;
            float halfHeightA = rectA.Height/2.0f;

            float halfWidthB = rectB.Width/2.0f;
            float halfHeightB = rectB.Height/2.0f;

            // Calculate centers.
            Vector2 centerA = new Vector2(rectA.Left + halfWidthA, rectA.Top + halfHeightA);
            Vector2 centerB = new Vector2(rectB.Left + halfWidthB, rectB.Top + halfHeightB);

            // Calculate current and minimum-non-intersecting distances between centers.
            float distanceX = centerA.X - centerB.X;
            float distanceY = centerA.Y - centerB.Y;

            float minDistanceX = halfWidthA + halfWidthB;
            float minDistanceY = halfHeightA + halfHeightB;

            // If we are not intersecting at all, return (0, 0).
            if (Math.Abs(distanceX) >= minDistanceX || Math.Abs(distanceY) >= minDistanceY)
                return Vector2.Zero;
            
            // Calculate and return intersection depths.
            float depthX = distanceX > 0.0f ? minDistanceX - distanceX : -minDistanceX - distanceX;
            float depthY = distanceY > 0.0f ? minDistanceY - distanceY : -minDistanceY - distanceY;
            return new Vector2(depthX, depthY);
        }

        /// <summary>
        /// Gets the position of the center of the bottom edge of the rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        /// <returns>Vector2.</returns>
        public static Vector2 GetBottomCenter(this Rectangle rect)
        {
            // Bottom is Y+Height, the first row below the rectangle.
            return new Vector2(rect.X + rect.Width / 2.0f, rect.Bottom);
        }
    }
}

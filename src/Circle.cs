using Microsoft.Xna.Framework;

namespace FendaLin
{
    // A circle bounding area used for fast but crude collision detection.
    struct Circle
    {
        public Vector2 Center;
        public float Radius;

        public Circle(Vector2 position, float radius)
        {
            Center = position;
            Radius = radius;
        }

        // Determines if a circle intersects a rectangle.
        public bool Intersects(Rectangle rectangle)
        {
            // Find the closest point to the circle within the rectangle
            Vector2 closestPoint = new Vector2(
                MathHelper.Clamp(Center.X, rectangle.Left, rectangle.Right),
                MathHelper.Clamp(Center.Y, rectangle.Top, rectangle.Bottom));
                        
            // A centre inside the rectangle is at distance zero, so it counts. Touching exactly at
            // the radius does not count.
            return (Center - closestPoint).LengthSquared() < (Radius*Radius);
        }
    }
}

using System;

namespace Assets.Scripts
{
    public class CharacterPositioning : ICloneable
    {
        private int _position;
        private Direction _orientation;

        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Direction Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The space the character faces, -1 when it lies out of the board
        /// </summary>
        public int GetFrontPosition()
        {
            var front = _orientation == Direction.Right ? _position + 1 : _position - 1;
            return Board.IsValidPosition(front) ? front : -1;
        }

        /// <summary>
        /// The space behind the character, -1 when it lies out of the board
        /// </summary>
        public int GetBehindPosition()
        {
            var behind = _orientation == Direction.Right ? _position - 1 : _position + 1;
            return Board.IsValidPosition(behind) ? behind : -1;
        }

        /// <summary>
        /// The space next to the character on the side of the given position
        /// </summary>
        public int GetClosestAdjacentPosition(int fromPosition)
        {
            var left = _position - 1;
            var right = _position + 1;

            if (fromPosition < _position)
            {
                return Board.IsValidPosition(left) ? left : right;
            }

            return Board.IsValidPosition(right) ? right : left;
        }

        public Direction GetOppositeOrientation()
        {
            return _orientation == Direction.Left ? Direction.Right : Direction.Left;
        }

        /// <summary>
        /// On which side of the other character this one stands
        /// </summary>
        public Direction GetRelativeDirectionFrom(CharacterPositioning other)
        {
            return GetRelativeDirectionFrom(other.Position);
        }

        /// <summary>
        /// On which side of the given position this character stands
        /// </summary>
        public Direction GetRelativeDirectionFrom(int position)
        {
            return _position < position ? Direction.Left : Direction.Right;
        }

        public void SwitchOrientation()
        {
            _orientation = GetOppositeOrientation();
        }

        /// <summary>
        /// Whether the given position lies in the back of the character
        /// </summary>
        public bool IsBehind(int position)
        {
            return _orientation == Direction.Right ? position < _position : position > _position;
        }
    }
}

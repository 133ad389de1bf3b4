namespace Assets.Scripts
{
    public class InstalledTrap
    {
        private int _position;
        private Card _referenceCard;

        public InstalledTrap()
        {
        }

        public InstalledTrap(InstalledTrap other)
        {
            _position = other._position;
            _referenceCard = other._referenceCard;
        }

        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Card ReferenceCard
        {
            get { return _referenceCard; }
            set { _referenceCard = value; }
        }
    }
}

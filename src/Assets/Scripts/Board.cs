using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts
{
    public class Board : ICloneable
    {
        protected NetworkGateway _ng;

        protected DeckManager _dm;

        private CharacterPositioning[] _positionings = ArrayExtensions.InitializeArray<CharacterPositioning>(2);

        private List<InstalledTrap> _traps = new List<InstalledTrap>();

        public event EventHandler<CharacterMovedArgs> CharacterMoved;

        public event EventHandler<CharacterTeleportedArgs> CharacterTeleported;

        public event EventHandler<CharacterPushbackedArgs> CharacterPushbacked;

        public event EventHandler<CharacterRotatedArgs> CharacterRotated;

        public event EventHandler RandomnessOccured;

        public event EventHandler<TrapInstalledArgs> TrapInstalled;

        public event EventHandler<TrapDisappearedArgs> TrapDisappeared;

        public Board(int giuid)
        {
            this._ng = NetworkGatewayManager.GetByGIuid(giuid);
            this._dm = DeckManager.GetByGIuid(giuid);
            this.InitializeCharacterPositionings();
        }

        public object Clone()
        {
            var clone = (Board) this.MemberwiseClone();
            clone.OnAfterClone();

            return clone;
        }

        private void OnAfterClone()
        {
            this.CharacterMoved = null;
            this.CharacterTeleported = null;
            this.CharacterPushbacked = null;
            this.CharacterRotated = null;
            this.RandomnessOccured = null;
            this.TrapInstalled = null;
            this.TrapDisappeared = null;

            this._ng = null;
            this._dm = null;

            var pos1 = (CharacterPositioning) this._positionings[0].Clone();
            var pos2 = (CharacterPositioning) this._positionings[1].Clone();

            this._positionings = new CharacterPositioning[2];

            this._positionings[0] = pos1;
            this._positionings[1] = pos2;

            var traps = this._traps;
            this._traps = new List<InstalledTrap>(traps.Count);

            foreach (var trap in traps)
            {
                var trapClone = new InstalledTrap(trap);
                this._traps.Add(trapClone);
            }
        }

        public void SetNetworkGateway(NetworkGateway gateway)
        {
            this._ng = gateway;
        }

        private void InitializeCharacterPositionings()
        {
            var p1Start = GetLeftBoardLimit() + 1;
            var p2Start = GetRightBoardLimit() - 1;

            this.GetCharacterPositioning(ActorType.Player1).Position = p1Start;
            this.GetCharacterPositioning(ActorType.Player1).Orientation = Direction.Right;

            this.GetCharacterPositioning(ActorType.Player2).Position = p2Start;
            this.GetCharacterPositioning(ActorType.Player2).Orientation = Direction.Left;
        }

        public int GetCharacterPosition(ActorType player)
        {
            return this.GetCharacterPositioning(player).Position;
        }

        public Direction GetCharacterOrientation(ActorType player)
        {
            return this.GetCharacterPositioning(player).Orientation;
        }

        public CharacterPositioning GetCharacterPositioning(ActorType player)
        {
            return player == ActorType.Player1 ? this._positionings[0] : this._positionings[1];
        }

        public void ExecuteMoveAction(MoveGameplayAction action, GameSession gameSession)
        {
            var destination = this.ExtractDestinationFromMoveAction(action, gameSession);

            if (destination != -1 && destination != this.GetCharacterPosition(action.TargetActor))
            {
                this.MoveCharacterTo(gameSession, action.TargetActor, destination, action.Pushback, action.IsTeleport);
            }
        }

        public int ExtractDestinationFromMoveAction(MoveGameplayAction action, GameSession gameSession)
        {
            var moving = this.GetCharacterPositioning(action.TargetActor);
            var movingPosition = moving.Position;

            var otherPlayer = GameTools.GetOtherPlayer(action.TargetActor);
            var otherPositioning = this.GetCharacterPositioning(otherPlayer);

            // Special move effects (random space, positionning in regards to the other character)
            if (action.MoveType == MoveType.RandomFreeSpace)
            {
                return this.GetRandomFreeSpace(gameSession.Random);
            }

            if (IsAnAbsolutePositionMoveAction(action.MoveType))
            {
                switch (action.MoveType)
                {
                    case MoveType.NextToTheOtherCharacter:
                        return otherPositioning.GetClosestAdjacentPosition(movingPosition);
                    case MoveType.InFrontOfTheOtherCharacter:
                        return otherPositioning.GetFrontPosition();
                    case MoveType.BehindTheOtherCharacter:
                        return otherPositioning.GetBehindPosition();
                    case MoveType.CenterSpace:
                        return GetCenter();
                }
            }

            // Determine the direction
            var distance = 0;
            var direction = Direction.Left;

            switch (action.MoveType)
            {
                case MoveType.Advance:
                    direction = moving.Orientation;
                    break;
                case MoveType.Retreat:
                    direction = moving.GetOppositeOrientation();
                    break;
                case MoveType.Push:
                    direction = moving.GetRelativeDirectionFrom(otherPositioning);
                    break;
                case MoveType.Pull:
                    direction = otherPositioning.GetRelativeDirectionFrom(moving);
                    break;
            }

            // Determine the distance
            switch (action.StepType)
            {
                case MoveStepType.Constant:
                    distance = action.StepAmount;
                    break;
                case MoveStepType.PlayerAttribute:
                case MoveStepType.OpponentAttribute:
                    switch (action.ReferenceAttribute)
                    {
                        case AttributeType.WeaponAttackValue:
                            var weapon = gameSession.GetWeapon(action.SkillOwner);
                            distance = weapon != null ? weapon.GetAttackValue() : 0;
                            break;
                        case AttributeType.WeaponRangeValue:
                            var weaponX = gameSession.GetWeapon(action.SkillOwner);
                            distance = weaponX != null ? weaponX.GetAttackRange() : 0;
                            break;
                        case AttributeType.Moves:
                            distance = gameSession.GetCharacterRemainingMoves(action.SkillOwner);
                            break;
                        case AttributeType.Armor:
                            distance = gameSession.GetCharacterArmor(action.SkillOwner);
                            break;
                        case AttributeType.Energy:
                            distance = gameSession.GetCharacterCurrentEnergy(action.SkillOwner);
                            break;
                        case AttributeType.CardsInHand:
                            distance = gameSession.GetCardsInHandCount(action.SkillOwner);
                            break;
                    }
                    break;
                case MoveStepType.BoardLimit:
                    distance = 9;
                    break;
                
            }

            // Specific case for pull: take intermediary blocking tiles into account
            if (action.MoveType == MoveType.Pull)
            {
                var numOfTilesBetweenUs = this.ComputeDistanceBetweenCharacters() - 1;
                if (distance > numOfTilesBetweenUs)
                    distance = numOfTilesBetweenUs;
            }

            // Compute destination from distance and direction
            var destination = ComputeDestination(movingPosition, direction, distance);
            return destination;
        }

        private int GetRandomFreeSpace(Random rng)
        {
            int randomSpace;
            do
            {
                randomSpace = rng.Next(8 + 1);
            } while (!this.IsFreePosition(randomSpace));

            this.OnRandomnessOccured();
            return randomSpace;
        }

        private static int ComputeDestination(int fromIndex, Direction direction, int distance)
        {
            var destination = (direction == Direction.Left) ? fromIndex - distance : fromIndex + distance;
            return ClampPositionInBoardLimits(destination);
        }

        public bool MoveCharacterTo(GameSession gameSession, ActorType targetPlayer, int destination, bool pushback, bool teleport)
        {
            var movement = this.ExtractMovementFromDestination(targetPlayer, destination, teleport);
            if (!movement.Has(CharacterMovement.Move) && !movement.Has(CharacterMovement.Teleport))
            {
                return false;
            }

            var positioning = this.GetCharacterPositioning(targetPlayer);
            if (!this.IsFreePosition(destination))
            {
                if (teleport) return false;

                var destinationOrientation = positioning.GetRelativeDirectionFrom(destination);
                destination = destinationOrientation == Direction.Left ? destination - 1 : destination + 1;
            }

            var oldPosition = positioning.Position;
            positioning.Position = destination;

            if (gameSession.Owner == ActorType.Server)
            {
                var cmd = new MoveToSpecificPositionCommand
                {
                    Sender = ActorType.Server,
                    Receiver = ActorType.AllPlayers,

                    ActualTargetPlayer = targetPlayer,
                    Position = destination,
                    IsAPushback = pushback,
                    IsTeleport = teleport,
                };
                this._ng.Send(cmd);
            }

            if (pushback)
            {
                this.OnCharacterPushbacked(new CharacterPushbackedArgs { EventActor = targetPlayer, InitialPosition = oldPosition, Destination = destination });
            }
            else if (teleport)
            {
                this.OnCharacterTeleported(new CharacterTeleportedArgs { EventActor = targetPlayer, InitialPosition = oldPosition, Destination = destination });
            }
            else
            {
                this.OnCharacterMoved(new CharacterMovedArgs { EventActor = targetPlayer, PerformedMovement = movement, InitialPosition = oldPosition, Destination = destination});
            }
            
            if (pushback && targetPlayer != gameSession.ActivePlayer)
            {
                this.ReorientCharacter(targetPlayer);
            }

            this.ReorientCharacter(gameSession.ActivePlayer);

            if (gameSession.Owner == ActorType.Server)
            {
                this.CheckTrapActivation(targetPlayer, destination);
            }

            return true;
        }

        public void ReorientCharacter(ActorType targetPlayer)
        {
            var positioning = this.GetCharacterPositioning(targetPlayer);
            var initialOrientation = positioning.Orientation;

            var other = this.GetCharacterPositioning(GameTools.GetOtherPlayer(targetPlayer));
            positioning.Orientation = positioning.GetRelativeDirectionFrom(other) == Direction.Left
                ? Direction.Right
                : Direction.Left;

            if (positioning.Orientation != initialOrientation)
            {
                this.OnCharacterRotated(new CharacterRotatedArgs { EventActor = targetPlayer });
            }
        }

        public void RotateCharacter(ActorType targetPlayer)
        {
            var positioning = this.GetCharacterPositioning(targetPlayer);
            positioning.SwitchOrientation();
            this.OnCharacterRotated(new CharacterRotatedArgs { EventActor = targetPlayer });
        }

        private static bool IsAnAbsolutePositionMoveAction(MoveType moveType)
        {
            return moveType == MoveType.NextToTheOtherCharacter ||
                   moveType == MoveType.InFrontOfTheOtherCharacter ||
                   moveType == MoveType.BehindTheOtherCharacter ||
                   moveType == MoveType.CenterSpace;
        }

        public int ComputeDistanceBetweenCharacters()
        {
            return ComputeDistanceBetweenPositions(this.GetCharacterPosition(ActorType.Player1),this.GetCharacterPosition(ActorType.Player2));
        }

        public static int ComputeDistanceBetweenPositions(int @from, int to)
        {
            return Math.Abs(to - from);
        }

        public int ComputeDistanceToPlayer(ActorType player, int position)
        {
            return ComputeDistanceBetweenPositions(this.GetCharacterPosition(player), position);
        }

        public int ComputeDistanceToCenter(ActorType player)
        {
            return ComputeDistanceBetweenPositions(this.GetCharacterPosition(player), GetCenter());
        }

        public static bool IsValidPosition(int index)
        {
            return index >= 0 && index < 9;
        }

        public bool IsFreePosition(int index)
        {
            return this.GetCharacterPosition(ActorType.Player1) != index && this.GetCharacterPosition(ActorType.Player2) != index;
        }

        private static int GetLeftBoardLimit()
        {
            return 0;
        }

        private static int GetRightBoardLimit()
        {
            return 8;
        }

        private static int GetCenter()
        {
            return 4;
        }

        private static int ClampPositionInBoardLimits(int index)
        {
            index = Math.Max(index, GetLeftBoardLimit());
            index = Math.Min(index, GetRightBoardLimit());
            return index;
        }

        public IEnumerable<int> GetReachablePositions(ActorType targetPlayer, int distance)
        {
            var positioning = this.GetCharacterPositioning(targetPlayer);

            // Generate a list of free spaces between board limits
            var min = Math.Max(GetLeftBoardLimit(), positioning.Position - distance);
            var max = Math.Min(GetRightBoardLimit(), positioning.Position + distance);

            return this.GetPositionsFromTo(min, max, true);
        }

        public IEnumerable<int> GetPositionsInRange(ActorType targetPlayer, int range)
        {
            var positioning = this.GetCharacterPositioning(targetPlayer);
            return this.GetPositionsInRange(positioning, range);
        }

        public IEnumerable<int> GetPositionsInRange(ActorType targetPlayer, int overridenPosition, int range)
        {
            var originalPositioning = this.GetCharacterPositioning(targetPlayer);
            var otherPositioning = this.GetCharacterPositioning(GameTools.GetOtherPlayer(targetPlayer));
            var computedPositioning = new CharacterPositioning
            {
                Orientation = originalPositioning.Orientation,
                Position = overridenPosition
            };

            if (computedPositioning.IsBehind(otherPositioning.Position))
            {
                computedPositioning.SwitchOrientation();
            }

            return this.GetPositionsInRange(computedPositioning, range);
        }

        private IEnumerable<int> GetPositionsInRange(CharacterPositioning positioning, int range)
        {
            var from = (positioning.Orientation == Direction.Right) ? positioning.GetFrontPosition() : Math.Max(GetLeftBoardLimit(), positioning.Position - range);
            var to = (positioning.Orientation == Direction.Right) ? Math.Min(GetRightBoardLimit(), positioning.Position + range) : positioning.GetFrontPosition();
            return this.GetPositionsFromTo(from, to, false);
        }

        private IEnumerable<int> GetPositionsFromTo(int from, int to, bool freePositionsOnly)
        {
            var targetablePositions = new List<int>(9);
            for (var index = from; index <= to; index++)
            {
                if (freePositionsOnly && !this.IsFreePosition(index))
                {
                    continue;
                }

                targetablePositions.Add(index);
            }

            return targetablePositions;
        }

        public bool HasCharacterAReachableTarget(ActorType actualTargetPlayer, int distance)
        {
            return this.ComputeDistanceBetweenCharacters() <= distance;
        }

        public bool HasCharacterAReachableTargetFrom(ActorType player, int position, int distance)
        {
            return this.ComputeDistanceToPlayer(GameTools.GetOtherPlayer(player), position) <= distance;
        }

        public bool AreBothCharactersInContact()
        {
            return this.ComputeDistanceBetweenCharacters() == 1;
        }

        public bool HaveCharactersSameOrientation()
        {
            return this._positionings[0].Orientation == this._positionings[1].Orientation;
        }

        public bool IsInBackstabPosition(ActorType character)
        {
            var other = GameTools.GetOtherPlayer(character);
            var otherPositioning = this.GetCharacterPositioning(other);
            return this.GetCharacterPosition(character) == otherPositioning.GetBehindPosition();
        }

        public int GetBackstabingPosition(ActorType character)
        {
            var positioning = this.GetCharacterPositioning(character);
            return positioning.GetBehindPosition();
        }

        public bool IsOnBoardLimit(ActorType character)
        {
            var position = this.GetCharacterPosition(character);
            return position == GetLeftBoardLimit() || position == GetRightBoardLimit();
        }

        public bool IsOnCenter(ActorType character)
        {
            var position = this.GetCharacterPosition(character);
            return position == GetCenter();
        }

        public CharacterMovement ExtractMovementFromDestination(ActorType movingCharacter, int destination, bool teleport)
        {
            var movement = CharacterMovement.None;

            var moving = this.GetCharacterPositioning(movingCharacter);
            var other = this.GetCharacterPositioning(GameTools.GetOtherPlayer(movingCharacter));

            // Regular move vs. displacement
            if (moving.Position != destination)
            {
                if (!teleport)
                {
                    movement = movement.Add(CharacterMovement.Move);
                }
                else
                {
                    movement = movement.Add(CharacterMovement.Teleport);
                }
            }

            if (!teleport)
            {
                // Advance vs. retreat
                if (moving.GetRelativeDirectionFrom(destination) != moving.Orientation)
                {
                    movement = movement.Add(CharacterMovement.Advance);
                }
                else
                {
                    movement = movement.Add(CharacterMovement.Retreat);
                }

                // Move over vs. not
                if (other.GetRelativeDirectionFrom(moving) != other.GetRelativeDirectionFrom(destination))
                {
                    movement = movement.Add(CharacterMovement.MoveOver);
                }
            }

            if (destination == GetLeftBoardLimit() || destination == GetRightBoardLimit())
            {
                movement = movement.Add(CharacterMovement.EndMoveOnBoardLimit);
            }

            if (ComputeDistanceBetweenPositions(destination, other.Position) == 1)
            {
                movement = movement.Add(CharacterMovement.EndMoveNextToOtherPlayer);
            }

            if (destination == other.GetBehindPosition())
            {
                movement = movement.Add(CharacterMovement.EndMoveBehindOtherPlayer);
            }

            if (destination == other.GetFrontPosition())
            {
                movement = movement.Add(CharacterMovement.EndMoveInFrontOfOtherPlayer);
            }

            return movement;
        }

        public void SpawnTrapHostedBy(Card trapCard)
        {
            var owner = trapCard.OwnerPlayer;
            var position = this.GetCharacterPosition(owner);

            var trap = new InstalledTrap{Position = position, ReferenceCard = trapCard};
            this._traps.Add(trap);

            this.OnTrapInstalled(new TrapInstalledArgs { EventActor = owner, Position = position });
        }

        public void RemoveTrapHostedBy(Card trapCard)
        {
            var trap = this._traps.FirstOrDefault(t => t.ReferenceCard == trapCard);
            if (trap == null)
            {
                return;
            }
            
            this._traps.Remove(trap);
            this.OnTrapDisappeared(new TrapDisappearedArgs {EventActor = trap.ReferenceCard.OwnerPlayer, Position = trap.Position, ReferenceCard = trap.ReferenceCard, HasBeenTriggered = false});
        }

        private void TriggerTrap(InstalledTrap trap)
        {
            this._traps.Remove(trap);

            this.OnTrapDisappeared(new TrapDisappearedArgs { EventActor = trap.ReferenceCard.OwnerPlayer, Position = trap.Position, ReferenceCard = trap.ReferenceCard, HasBeenTriggered = true });
        }

        public void TriggerTrapHostedBy(int cardId)
        {
            var trap = this._traps.FirstOrDefault(t => t.ReferenceCard.SessionId == cardId);
            if (trap == null)
            {
                return;
            }

            this.TriggerTrap(trap);
        }

        private void CheckTrapActivation(ActorType movingCharacter, int position)
        {
            if (this._traps.Count == 0)
                return;

            var trapsCopy = this._traps.ToList();
            foreach (var trap in trapsCopy.Where(trap => trap.Position == position && trap.ReferenceCard.OwnerPlayer != movingCharacter))
                this.TriggerTrap(trap);
        }

        private void OnCharacterMoved(CharacterMovedArgs args)
        {
            var handler = CharacterMoved;
            if (handler != null) handler(this, args);
        }

        private void OnCharacterTeleported(CharacterTeleportedArgs args)
        {
            var handler = CharacterTeleported;
            if (handler != null) handler(this, args);
        }

        private void OnCharacterPushbacked(CharacterPushbackedArgs args)
        {
            var handler = CharacterPushbacked;
            if (handler != null) handler(this, args);
        }

        private void OnCharacterRotated(CharacterRotatedArgs args)
        {
            var handler = CharacterRotated;
            if (handler != null) handler(this, args);
        }

        protected virtual void OnRandomnessOccured()
        {
            var handler = RandomnessOccured;
            if (handler != null) handler(this, null);
        }

        private void OnTrapInstalled(TrapInstalledArgs args)
        {
            var handler = TrapInstalled;
            if (handler != null) handler(this, args);
        }

        private void OnTrapDisappeared(TrapDisappearedArgs args)
        {
            var handler = TrapDisappeared;
            if (handler != null) handler(this, args);
        }
    }
}

/*
 * Walks every imaging section of a microplate in serpentine order, starting from a given position.
 * Depending on the imaging direction, well rows or well columns alternate direction, and the
 * sections inside each well snake too. Enumeration mutates one _curPos field, which GetWellIndex
 * and IsLastSecOfWell read, so both report on the position last yielded. After a full pass _curPos
 * is out of range, so a second enumeration yields nothing.
 */
using System.Collections;
using System.Collections.Generic;

namespace Flash.DataModel.Microplate
{
    public sealed class MicroplatePosIterator : IEnumerable<MicroplatePos>
    {
        /// <summary>
        /// The start position is taken as is: on an odd well row the walk heads toward column 0
        /// from the given WellCol.
        /// </summary>
        public MicroplatePosIterator(IMicroplateReference microplateReference, MicroplatePos initPosition)
        {
            _rowCount = microplateReference.RowDefinition.Count;
            _columnCount = microplateReference.ColDefinition.Count;
            _rowSectionsCount = microplateReference.RowDefinition.Sections;
            _columnSectionsCount = microplateReference.ColDefinition.Sections;
            _isColDirection = microplateReference.ImagingDirection == ImagingDirection.COLUMN;
            _curPos = initPosition;
        }

        /// <summary>
        /// Every call returns an iterator over the same _curPos, so two enumerations running at
        /// once would interfere.
        /// </summary>
        public IEnumerator<MicroplatePos> GetEnumerator()
        {
            if (_isColDirection)
            {
                return ImagingSequenceColBased();
            }

            return ImagingSequenceRowBased();
        }

        /// <summary>
        /// Gives a 1-based, row-major index whatever the imaging direction: with 12 columns,
        /// WellRow 1 and WellCol 2 give 12*1+3 = 15.
        /// </summary>
        public int GetWellIndex()
        {
            int wellCol = _curPos.WellCol + 1;
            int wellRow = _curPos.WellRow + 1;
            return (_columnCount * (wellRow - 1)) + wellCol;
        }

        /// <summary>
        /// Set just before each yield. It is true when neither the next section column nor the next
        /// section row is in range. For 2×2 sections in a forward well, the order is
        /// (0,0),(0,1),(1,1),(1,0), and only (1,0) is last.
        /// </summary>
        public bool IsLastSecOfWell()
        {
            return _isLastSecOfWell;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IEnumerator<MicroplatePos> ImagingSequenceRowBased()
        {
            for (; InRange(_curPos.WellRow, _rowCount); _curPos.WellRow += 1)
            {
                int direction = GetIncrement(_curPos.WellRow);
                for (; InRange(_curPos.WellCol, _columnCount); _curPos.WellCol += direction)
                {
                    for (; InRange(_curPos.SectionRow, _rowSectionsCount); _curPos.SectionRow += 1)
                    {
                        // The well's direction times the section row's parity, so in a leftward
                        // well the first section row runs right to left.
                        int sectionColIncrement = direction * GetIncrement(_curPos.SectionRow);
                        for (; InRange(_curPos.SectionCol, _columnSectionsCount); _curPos.SectionCol += sectionColIncrement)
                        {
                            int nextSectionCol = _curPos.SectionCol + sectionColIncrement;
                            bool isNextSecColInRange = InRange(nextSectionCol, _columnSectionsCount);

                            int nextSectionRow = isNextSecColInRange ?
                                _curPos.SectionRow : _curPos.SectionRow + 1;
                            bool isNextSectionRowInRange = InRange(nextSectionRow, _rowSectionsCount);

                            _isLastSecOfWell = !isNextSecColInRange && !isNextSectionRowInRange;

                            yield return _curPos;
                        }

                        // A finished loop leaves its coordinate one step past the end (count or
                        // −1). These resets put it back on the edge where the reversed pass
                        // starts. With 3 columns going forward, WellCol ends at 3, is reset to 2,
                        // and the next row walks 2, 1, 0.
                        _curPos.SectionCol = sectionColIncrement == 1 ? _columnSectionsCount - 1 : 0;
                    }

                    _curPos.SectionRow = 0;
                    _curPos.SectionCol = direction != 1 ? _columnSectionsCount - 1 : 0;
                }

                _curPos.WellCol = direction == 1 ? _columnCount - 1 : 0;
                _curPos.SectionCol = direction == 1 ? _columnSectionsCount - 1 : 0;
            }
        }

        /// <summary>
        /// Mirrors the row-based walk with rows and columns swapped: well columns always advance,
        /// and well rows snake.
        /// </summary>
        private IEnumerator<MicroplatePos> ImagingSequenceColBased()
        {
            for (; InRange(_curPos.WellCol, _columnCount); _curPos.WellCol += 1)
            {
                int direction = GetIncrement(_curPos.WellCol);
                for (; InRange(_curPos.WellRow, _rowCount); _curPos.WellRow += direction)
                {
                    for (; InRange(_curPos.SectionCol, _columnSectionsCount); _curPos.SectionCol += 1)
                    {
                        int sectionRowIncrement = direction * GetIncrement(_curPos.SectionCol);
                        for (; InRange(_curPos.SectionRow, _rowSectionsCount); _curPos.SectionRow += sectionRowIncrement)
                        {
                            int nextSectionRow = _curPos.SectionRow + sectionRowIncrement;
                            bool isNextSecRowInRange = InRange(nextSectionRow, _rowSectionsCount);

                            int nextSectionCol = isNextSecRowInRange ?
                                _curPos.SectionCol : _curPos.SectionCol + 1;
                            bool isNextSectionRowInRange = InRange(nextSectionCol, _columnSectionsCount);

                            _isLastSecOfWell = !isNextSecRowInRange && !isNextSectionRowInRange;

                            yield return _curPos;
                        }

                        _curPos.SectionRow = sectionRowIncrement == 1 ? _rowSectionsCount - 1 : 0;
                    }

                    _curPos.SectionCol = 0;
                    _curPos.SectionRow = direction != 1 ? _rowSectionsCount - 1 : 0;
                }
                _curPos.WellRow = direction == 1 ? _rowCount - 1 : 0;
                _curPos.SectionRow = direction == 1 ? _rowSectionsCount - 1 : 0;
            }
        }

        private static bool InRange(int pos, int count)
        {
            return 0 <= pos && pos < count;
        }

        /// <summary>
        /// Even positions step +1 and odd ones −1; this sets each line's direction.
        /// </summary>
        private static int GetIncrement(int pos)
        {
            return pos % 2 == 0 ? 1 : -1;
        }

        private readonly ushort _rowCount;
        private readonly ushort _columnCount;
        private readonly ushort _rowSectionsCount;
        private readonly ushort _columnSectionsCount;
        private readonly bool _isColDirection;
        /// <summary>
        /// The only state that changes, written by the running enumerator and read by GetWellIndex
        /// and IsLastSecOfWell.
        /// </summary>
        private bool _isLastSecOfWell;
        private MicroplatePos _curPos;
    }
}

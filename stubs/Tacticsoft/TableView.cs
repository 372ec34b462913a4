// Replaces Tacticsoft's TableView: a vertical list that asks its data source for rows and cells, shows the rows in its viewport from scrollY, and hands cells it stops showing back to the data source's recycler.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Tacticsoft
{
    /// <summary>What a table view asks for its rows.</summary>
    public interface ITableViewDataSource
    {
        int GetNumberOfRowsForTableView(TableView tableView);
        float GetHeightForRowInTableView(TableView tableView, int row);
        TableViewCell GetCellForRowInTableView(TableView tableView, int row);
    }

    /// <summary>Takes back the cells a table view no longer shows (a data source may implement it).</summary>
    public interface ITableViewRecycler
    {
        void Recycle(TableViewCell cell);
    }

    /// <summary>One row's cell; the cell's own code sets its row and click handler.</summary>
    public class TableViewCell : MonoBehaviour
    {
        public int row;

        [NonSerialized]
        public Action<int> onClick;
    }

    /// <summary>
    /// Shows the rows whose span meets the viewport [scrollY, scrollY + viewport height) as cells
    /// under the content transform, in row order, each placed at its row's offset. With no viewport
    /// height set, every row is shown. Cells leaving the shown rows, and all cells on ReloadData,
    /// go back through the data source's ITableViewRecycler (or are destroyed when it has none).
    /// </summary>
    public class TableView : MonoBehaviour
    {
        /// <summary>Where the cells are placed; the ScrollRect's content or this transform when unset.</summary>
        [SerializeField]
        private RectTransform m_content;

        /// <summary>The height of the visible area; 0 or less shows every row.</summary>
        [SerializeField]
        private float m_viewportHeight;

        private ITableViewDataSource m_dataSource;
        private readonly SortedDictionary<int, TableViewCell> m_visibleCells = new SortedDictionary<int, TableViewCell>();
        private float[] m_rowTops = new float[0];
        private float m_contentHeight;
        private float m_scrollY;
        private bool m_requiresReload;

        public ITableViewDataSource dataSource
        {
            get { return m_dataSource; }
            set
            {
                m_dataSource = value;
                m_requiresReload = true;
            }
        }

        /// <summary>The offset of the viewport's top from the first row's top, kept within the rows.</summary>
        public float scrollY
        {
            get { return m_scrollY; }
            set
            {
                m_scrollY = Mathf.Clamp(value, 0f, MaxScrollY());
                RefreshVisibleRows();
            }
        }

        /// <summary>The height of all rows together.</summary>
        public float contentHeight { get { return m_contentHeight; } }

        /// <summary>Forgets every shown cell (recycling it), asks the data source again and shows the rows in view.</summary>
        public void ReloadData()
        {
            m_requiresReload = false;
            foreach (int row in m_visibleCells.Keys.ToList())
            {
                RecycleRow(row);
            }
            int count = m_dataSource == null ? 0 : Math.Max(0, m_dataSource.GetNumberOfRowsForTableView(this));
            m_rowTops = new float[count + 1];
            for (int row = 0; row < count; row++)
            {
                m_rowTops[row + 1] = m_rowTops[row] + Math.Max(0f, m_dataSource.GetHeightForRowInTableView(this, row));
            }
            m_contentHeight = m_rowTops[count];
            if (Content() is RectTransform content && content != transform)
            {
                content.sizeDelta = new Vector2(content.sizeDelta.x, m_contentHeight);
            }
            m_scrollY = Mathf.Clamp(m_scrollY, 0f, MaxScrollY());
            RefreshVisibleRows();
        }

        /// <summary>A data source set but not yet asked is asked on the next frame.</summary>
        private void Update()
        {
            if (m_requiresReload)
            {
                ReloadData();
            }
        }

        private int RowCount { get { return m_rowTops.Length - 1; } }

        private float MaxScrollY()
        {
            return m_viewportHeight > 0f ? Math.Max(0f, m_contentHeight - m_viewportHeight) : m_contentHeight;
        }

        private Transform Content()
        {
            if (m_content != null)
            {
                return m_content;
            }
            ScrollRect scrollRect = GetComponent<ScrollRect>();
            return scrollRect != null && scrollRect.content != null ? scrollRect.content : transform;
        }

        private bool IsVisible(int row)
        {
            if (m_viewportHeight <= 0f)
            {
                return true;
            }
            float top = m_rowTops[row];
            float bottom = m_rowTops[row + 1];
            return bottom > m_scrollY && top < m_scrollY + m_viewportHeight;
        }

        private void RefreshVisibleRows()
        {
            foreach (int row in m_visibleCells.Keys.ToList())
            {
                if (row >= RowCount || !IsVisible(row) || m_visibleCells[row] == null)
                {
                    RecycleRow(row);
                }
            }
            if (m_dataSource == null)
            {
                return;
            }
            for (int row = 0; row < RowCount; row++)
            {
                if (!IsVisible(row) || m_visibleCells.ContainsKey(row))
                {
                    continue;
                }
                TableViewCell cell = m_dataSource.GetCellForRowInTableView(this, row);
                if (cell == null)
                {
                    Debug.LogError("TableView: the data source gave no cell for row " + row);
                    continue;
                }
                m_visibleCells[row] = cell;
                PlaceCell(cell, row);
            }
        }

        private void PlaceCell(TableViewCell cell, int row)
        {
            Transform content = Content();
            if (cell.transform.parent != content)
            {
                cell.transform.SetParent(content, false);
            }
            cell.transform.localPosition = new Vector3(cell.transform.localPosition.x, -m_rowTops[row], cell.transform.localPosition.z);
            // Sibling order follows row order, after any children of the content that are not cells.
            int index = content.childCount - m_visibleCells.Count;
            foreach (int shown in m_visibleCells.Keys)
            {
                if (shown == row)
                {
                    break;
                }
                index++;
            }
            cell.transform.SetSiblingIndex(index);
        }

        private void RecycleRow(int row)
        {
            TableViewCell cell = m_visibleCells[row];
            m_visibleCells.Remove(row);
            if (cell == null)
            {
                return;
            }
            if (m_dataSource is ITableViewRecycler recycler)
            {
                recycler.Recycle(cell);
            }
            else
            {
                Destroy(cell.gameObject);
            }
        }
    }
}

using System.Linq;
using System;
using UnityEngine;
using Fenlera;

/// <summary>
/// A letter grid in which each cell is linked to its up to eight neighbours, used to test whether a
/// word can be traced through adjacent cells.
/// </summary>
public class Grid
{
    public int width;
    public int height;

    GridElement[,] grid;

    public Grid(int width, int height)
    {
        this.width = width;
        this.height = height;

        grid = new GridElement[width, height];

        // First, just allocate memory for the grid
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                grid[x, y] = new GridElement();
            }
        }

        // Then, initialize the grid's values and link the neighbouring elements
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Neighbours run clockwise from the top-left, with y growing downward. Links that
                // would fall off the edge are left null.
                grid[x, y].neighbours[0] = (x > 0 && y > 0) ? grid[x - 1, y - 1] : null;
                grid[x, y].neighbours[1] = (y > 0) ? grid[x, y - 1] : null;
                grid[x, y].neighbours[2] = (x < width - 1 && y > 0) ? grid[x + 1, y - 1] : null;
                grid[x, y].neighbours[3] = (x < width - 1) ? grid[x + 1, y] : null;
                grid[x, y].neighbours[4] = (x < width - 1 && y < height - 1) ? grid[x + 1, y + 1] : null;
                grid[x, y].neighbours[5] = (y < height - 1) ? grid[x, y + 1] : null;
                grid[x, y].neighbours[6] = (x > 0 && y < height - 1) ? grid[x - 1, y + 1] : null;
                grid[x, y].neighbours[7] = (x > 0) ? grid[x - 1, y] : null;
            }
        }
    }

    public char this[int x, int y]
    {
        get { return grid[x, y].value; }
        set { grid[x, y].value = value; }
    }

    public void Reset()
    {
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // An underscore marks an empty cell, the same as a newly created element.
                grid[x, y].value = '_';
            }
        }
    }

    // Does the grid contain the specified sequence of letters
    // within itself - yes? -> The sequence is a word formed (valid) in board - no? -> Invalid selection - deselect all letters
    public bool ContainsSequence(string sequence)
    {
        // Obtain the first letter from the sequence
        sequence = sequence.ToLower();
        // An empty sequence throws here. The search matches in lowercase, so the grid must hold
        // lowercase letters.
        char first = sequence.ToCharArray()[0];

        // Start searching the board - letter by letter - until we find the first one in the sequence
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (grid[x, y].value == first) // If we match the first one - recursively search for the rest of the sequence
                {
                    // The first of the sequence was found at grid position (x,y)
                    if (ContainsSequenceRecursive(grid[x, y], sequence.Substring(1)))
                        return true;
                }
            }
        }

        return false;
    }

    // If the recursion completes all word letters inside the board - return TRUE - otherwise - invalid word - return FALSE
    bool ContainsSequenceRecursive(GridElement elem, string sequence)
    {
        // The validation has come up to the end
        if (sequence.Length == 0)
            return true;

        // If we didn't break from the length == 0 - take the first letter from the sequence - and search the neighbours of elem
        char first = sequence.ToCharArray()[0];

        // The cell is marked as used while the rest of the path is searched, so a path never
        // passes through a cell twice.
        char value = elem.value;
        elem.value = '\0';
        foreach (var neighbour in elem.neighbours)
        {
            // If any of the neighbour GridElements have the char we're trying to build a word with -> go find the next letter from there
            if (neighbour != null && neighbour.value == first)
            {
                if (ContainsSequenceRecursive(neighbour, sequence.Substring(1)))
                {
                    elem.value = value;
                    return true;
                }
            }
        }
        elem.value = value;

        return false;
    }

    class GridElement
    {
        public char value;
        public GridElement[] neighbours;
        public GridElement()
        {
            neighbours = new GridElement[8];
            value = '_';
        }
    }
}

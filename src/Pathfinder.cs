using System.Collections.Generic;
using UnityEngine;

//A* over the battle's hex grid, using the search fields HexVector carries (parent, f, g, h, isOpen, isClosed)
public static class Pathfinder {

	//stops a search over a grid that has no way through long before it has looked at every hex
	private const int MAX_EXPANDED_NODES = 4000;

	//the path from start to goal over accessible hexes: [0] is start, the rest are hexes of the grid, the last one is goal.
	//goal itself may be taken (a wall or tower being walked up to); empty when no path was found
	public static List<HexVector> FindPath(HexVector start, HexVector goal){
		return FindPath(start, goal, GameSceneManager.instance.terrain.hexGrid);
	}

	public static List<HexVector> FindPath(HexVector start, HexVector goal, SuperHexGrid grid){
		List<HexVector> path = new List<HexVector>();
		if(start == null || goal == null || grid == null){
			return path;
		}

		Dictionary<long, HexVector> nodes = new Dictionary<long, HexVector>();
		List<HexVector> open = new List<HexVector>();

		// A copy is used, so the search fields are never written onto the caller's start.
		HexVector startNode = new HexVector(start.x, start.y, start.z, start.visibility, start.walkable);
		startNode.g = 0;
		startNode.h = HexVector.Distance(startNode, goal);
		startNode.f = startNode.h;
		startNode.isOpen = true;
		nodes[Key(startNode)] = startNode;
		open.Add(startNode);

		int expanded = 0;
		// If the limit is reached before the goal is popped, the empty path is returned.
		while(open.Count > 0 && expanded < MAX_EXPANDED_NODES){
			//CompareTo sorts in descending order of f, so the best node is the last one
			open.Sort();
			HexVector current = open[open.Count - 1];
			open.RemoveAt(open.Count - 1);
			current.isOpen = false;
			current.isClosed = true;
			expanded++;

			// The goal is tested when it is popped, not when it is added. With every step costing
			// 1, the path returned is the cheapest one found.
			if(current.IsSameState(goal)){
				for(HexVector node = current; node != null; node = node.parent){
					path.Add(node);
				}
				path.Reverse();
				return path;
			}

			foreach(HexVector neighbour in current.GetNeighbouringHexes()){
				Hex hex = grid.GetHexAtHexVector(neighbour);
				if(hex == null){
					continue;
				}
				// Hexes that are not accessible are skipped, except the goal itself.
				if(hex.accessible != 1 && !neighbour.IsSameState(goal)){
					continue;
				}

				HexVector node;
				// One object per hex is kept, so g, parent and the open/closed flags carry over.
				// On first sight the neighbour object itself is stored.
				if(!nodes.TryGetValue(Key(neighbour), out node)){
					node = neighbour;
					nodes[Key(node)] = node;
				}
				if(node.isClosed){
					continue;
				}

				float g = current.g + 1;
				if(!node.isOpen){
					node.parent = current;
					node.g = g;
					node.h = HexVector.Distance(node, goal);
					node.f = node.g + node.h;
					node.isOpen = true;
					open.Add(node);
				} else if(g < node.g){
					node.parent = current;
					node.g = g;
					node.f = node.g + node.h;
				}
			}
		}

		return path;
	}

	//cube coordinates have x + y + z == 0, so x and z name a hex
	private static long Key(HexVector v){
		// x fills the high 32 bits. z is cast to uint so a negative z does not carry its sign into
		// them. For example, x = 1 and z = -1 give 0x1FFFFFFFF.
		return ((long)v.x << 32) | (uint)v.z;
	}
}

/*
 * Holds a shared asset with a square table of relations between every pair of CharacterFraction
 * values, one row and one column per enum member. The table is also kept as a flat list: Save
 * writes it out row by row, and Load rebuilds the table from that list. The Instance getter
 * creates the table on first use.
 */
using System.Collections.Generic;
using UnityEngine;

public class FractionMap : ScriptableObject 
{
	#region Singlton:

	private static FractionMap instance;

	public static FractionMap Instance
	{
		get
		{
			// If there is no Resources asset named FractionMap, a new empty in-memory instance is
			// created, so the getter never returns null.
			if ( instance == null )
			{
				instance = Resources.Load<FractionMap>("FractionMap");
			}

			if ( instance == null )
			{
				instance = ScriptableObject.CreateInstance<FractionMap>();
			}

			// If a table already exists, setup has run before. Otherwise the table is sized from
			// the enum member count (4 factions give a 4 by 4 table) and then filled by Load.
			if ( instance.fractionRelations != null )
			{
				return instance;
			}

			int facrtionsCount = System.Enum.GetNames( typeof( CharacterFraction ) ).Length;
			instance.fractionRelations = new CharacterRelation[ facrtionsCount, facrtionsCount ];

			instance.Load();

			return instance;
		}
	}
	#endregion

	public CharacterRelation[ , ] fractionRelations;

	public List<CharacterRelation> serializedFractionRelations = new List<CharacterRelation>();

	public CharacterRelation GetRelation( CharacterFraction a, CharacterFraction b )
	{
		// The table is read with b as the row and a as the column. SetRelation uses the same
		// order, so a relation set for a pair is read back for that same pair.
		return fractionRelations[ (int)b, (int)a ];
	}

	public void SetRelation( CharacterFraction a, CharacterFraction b, CharacterRelation relation )
	{
		fractionRelations[ (int)b, (int)a ] = relation;
	}

	public void Save()
	{
		// Entry [i, j] goes to index i times the column count plus j, which is the order Load
		// reads in.
		instance.serializedFractionRelations.Clear();
		for ( int i = 0; i < instance.fractionRelations.GetLength(0); i++ )
		{
			for ( int j = 0; j < instance.fractionRelations.GetLength(1); j++ )
			{
				instance.serializedFractionRelations.Add( instance.fractionRelations[ i, j ] );
			}
		}
	}

	public void Load()
	{
		// A list whose length differs from the table size (for example, 9 entries for a 16-cell
		// table) is replaced by an empty list, and every relation keeps its default value.
		if ( instance.serializedFractionRelations == null ||
			 instance.serializedFractionRelations.Count == 0 ||
			 instance.serializedFractionRelations.Count != instance.fractionRelations.Length
			)
		{
			instance.serializedFractionRelations = new List<CharacterRelation>(instance.fractionRelations.Length);
		}
		else
		{
			int n = 0;
			for ( int i = 0; i < instance.fractionRelations.GetLength(0) ; i++ )
			{
				for ( int j = 0; j < instance.fractionRelations.GetLength(1) ; j++ )
				{
					instance.fractionRelations[ i, j ] = instance.serializedFractionRelations[ n ];
					n++;
				}
			}
		}
	}
}

/*
 * Component that also runs in edit mode and holds the inputs for importing animal and genome data:
 * target managers, a sheet text asset, a spreadsheet table id with a TSV export URL pattern, and
 * definition and save folders.
 */
using UnityEngine;
using Assets.SimpleLocalization;
using UnityEngine.Networking;
using System;

[ExecuteInEditMode]
public class AnimalAndGenomeCSVImporter : MonoBehaviour
{
    public WildlifeManager wildlifeManager;
    public TerrainGenerator3 terrainGenerator;

    public TextAsset animalAndGenomeSheet;

    public string TableId;

    const string UrlPattern = @"https://docs.google.com/spreadsheets/d/{0}/export?format=tsv&gid={1}";

    [SerializeReference]
    private UnityEngine.Object AnimalDefinitionFolder;
    [SerializeField] AnimalDefinition animalDefinitionScript;

    public Sheet animalGenomeSheet;

    public UnityEngine.Object SaveFolder;
}

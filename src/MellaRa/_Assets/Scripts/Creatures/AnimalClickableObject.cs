/*
 * Scene component for an animal's clickable body. It ties the object to its AnimalInstance and
 * WildlifeManager, passes pathfinding arrival on to the manager, and shows hover and selection by
 * moving the visual object between highlight layers.
 */
using UnityEngine;

public class AnimalClickableObject : MoveableObject
{
    [HeaderAttribute("Animal Object Properties")]
    public AnimalInstance animal;
    public WildlifeManager wildlifeManager;
    public int animalInstanceID;
    public Animator animator;
    public SkinnedMeshRenderer skinnedMeshRenderer;
    public GameObject animalVisualObject;

    [HeaderAttribute("Read Only")]
    public string currentStateString;

    public void SetAnimation(int nameHash, bool active)
    {
       animator.SetBoolParam(nameHash, active);
    }

    public void OnTargetReached()
    {
        // The manager receives the AnimalInstance rather than this component.
        wildlifeManager.OnTargetReached(animal);
    }

    public override void HoverEnter()
    {
        base.HoverEnter();

        // Hover changes are ignored while a selection holds the highlight lock.
        if (!lockObjectHighlight)
            animalVisualObject.gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;

    }

    public override void HoverExit()
    {
        base.HoverExit();

        if (!lockObjectHighlight)
            animalVisualObject.gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
    }

    public override void Select()
    {
        base.Select();

        animalVisualObject.gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;

        // The lock is set after the layer, which keeps HoverExit from removing a selected animal's
        // highlight until Deselect releases it.
        lockObjectHighlight = true;
    }

    public override void Deselect()
    {
        base.Deselect();

        animalVisualObject.gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
        
        lockObjectHighlight = false;
    }
}

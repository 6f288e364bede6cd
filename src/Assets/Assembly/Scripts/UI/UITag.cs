using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// Base for status tag UI. The hooks are empty virtuals, so subclasses override only what they
/// need. StatusTagController sets tagType after creating the tag.
/// </summary>
public class UITag : MonoBehaviour
{
    public TagType tagType;
    public bool isStatic;
    public bool isSnappedToScreenEdges;
    // OnCreation is called when a tag is created.
    public virtual void OnCreation(TagInformation tagInformation)
    {

    }
    // OnUpdate is called when a tag is updated.
    public virtual void OnUpdate()
    {

    }
    // OnDestroyed is called when a tag is destroyed.
    public virtual void OnDestroyed()
    {

    }
    // OnClick is called when a tag is clicked.
    public virtual void OnClick(BaseEventData data)
    {

    }
    // OnHover is called when a tag is hovered.
    public virtual void OnHover()
    {

    }
    //onExit is called when a tag is exited
    public virtual void OnExit()
    {

    }
}

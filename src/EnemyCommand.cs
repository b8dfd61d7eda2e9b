/*
 * Defines the base for scripted enemy actions stored as ScriptableObject assets, plus a component
 * that holds a serialized list of them. An enemy calls StartCommand and then FixedUpdate each
 * physics step until isDone. Assets are shared, so Clone creates per-use copies that Destroy later
 * frees. Static lists, shared by all commands, record estimated durations and the real intervals
 * between command starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommandContainer : MonoBehaviour
{
    [SerializeField]
    public List<EnemyCommand> commands = new List<EnemyCommand>();
}

public abstract class EnemyCommand : ScriptableObject
{
    /// <summary>
    /// -1 marks that no non-custom command has started yet.
    /// </summary>
    static float lastStartTime = -1;
#pragma warning disable 169
    protected static List<string> commandNames = new List<string>();
    protected static List<float> estimatedTime = new List<float>();
    static List<float> realTime = new List<float>();
#pragma warning restore 169

    protected bool clone = false;
    public virtual bool cloneable { get { return false; } }
    public bool isClone { get { return clone; } set { clone = value; } }
    protected float estimatedDuration = 0;
    public bool isDone { get; protected set; }
    public Enemy target { get; protected set; }

    public static string CommandName()
    {
		return "Base Command";
    }

    public virtual void StartCommand(Enemy enemy)
    {
        // Only logs; the null is still stored as target.
        if(enemy == null)
        {
            DDebug.LogError("ERROR: enemy is null", LogTags.PICK_UP);
        }

        target = enemy;
        isDone = false;

        // Composite commands are skipped, so realTime holds the gaps between starts of leaf
        // commands.
        if (this as EnemyCommandCustom == null)
        {
            if (lastStartTime == -1)
            {
                lastStartTime = Time.time;
            }
            else
            {
                realTime.Add(Time.time - lastStartTime);
                lastStartTime = Time.time;
            }
        }
    }

    /// <summary>
    /// Two commands match when they have the same concrete type and asset name, whatever their
    /// field values.
    /// </summary>
    public virtual bool Equals(EnemyCommand other)
    {
        if(other == null)
        {
            return false;
        }

        return GetType() == other.GetType() && other.name.Equals(name);
    }

    /// <summary>
    /// Creates a fresh instance of the same concrete type, lets the subclass copy its fields
    /// through InitClone, then copies the name and marks it as a clone.
    /// </summary>
    public EnemyCommand Clone()
    {
        EnemyCommand command = InitClone(CreateInstance(GetType()) as EnemyCommand);
        command.name = name;
        command.clone = true;
        return command;
    }

    protected abstract EnemyCommand InitClone(EnemyCommand other);
    public abstract void FixedUpdate();

    public virtual float EstimateDuration(Enemy enemy, int pointOffset, float accumulatedDuration)
    {
        return estimatedDuration;
    }

    public float EstimatedDuration()
    {
        return estimatedDuration;
    }

    /// <summary>
    /// Only clones are destroyed, so shared source assets survive.
    /// </summary>
    public virtual void Destroy()
    {
        if(isClone)
        {
            Destroy(this);
        }
    }
}

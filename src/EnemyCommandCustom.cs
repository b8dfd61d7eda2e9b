/*
 * Composite command that runs its child commands one after another. StartCommand starts the first
 * child. Each FixedUpdate ticks the current child and, when it is done, advances and starts the
 * next one, setting isDone after the last. The class also totals child duration estimates while
 * reporting shooting start and stop times to the enemy, detects nesting cycles, and deep-clones
 * its children.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public sealed class EnemyCommandCustom : EnemyCommand
{
    [SerializeField]
    public List<EnemyCommand> _commands;

    /// <summary>
    /// Not serialized, so it restarts at 0 on load and is reset by StartCommand.
    /// </summary>
    [System.NonSerialized]
    private int _currentIndex = 0;

    public List<EnemyCommand> commands
    {
        get
        {
            if(_commands == null)
            {
                _commands = new List<EnemyCommand>();
            }
            return _commands;
        }
        private set
        {
            _commands = new List<EnemyCommand>(value);
        }
    }

    /// <summary>
    /// Only clones free their children, which are themselves clones made by InitClone; an original
    /// leaves the shared assets alone.
    /// </summary>
    public override void Destroy()
    {
        if(!isClone)
        {
            return;
        }

        foreach(var cmd in _commands)
        {
            if(cmd)
            {
                cmd.Destroy();
            }
        }
        _commands.Clear();

        base.Destroy();
    }

	public static string CommandName()
    {
		return "Custom Command";
    }

    /// <summary>
    /// Descends through nested custom commands to the leaf that is currently running. Expects
    /// _currentIndex to be inside the list; after the last child finishes, it equals the count.
    /// </summary>
    public EnemyCommand GetChildCommand()
    {
        var command = commands[_currentIndex];

        if (command != null)
        {
            if (command is EnemyCommandCustom)
            {
                return (command as EnemyCommandCustom).GetChildCommand();
            }
            else
            {
                return command;
            }
        }

        return null;

    }

    public T GetCurrentValue<T>(string propertyName)
    {
        var child = GetChildCommand();

        if (child != null) return child.GetValue<T>(propertyName);

        return default(T);

    }

    public override void FixedUpdate ()
    {
        if (isDone || commands.Count <= 0)
        {
            return;
        }

		// A child's isDone is checked right after its tick. The next child is started in the same
		// step and first ticked on the following one.
		EnemyCommand c = commands[_currentIndex];
		c.FixedUpdate();
        if(c.isDone)
        {
			_currentIndex++;
			if (_currentIndex >= commands.Count) 
            {
				isDone = true;
			} else {
				//started new command
				var ng = commands [_currentIndex];
				// A child that already has a target is not started again.
				if (ng.target == null) {
					ng.StartCommand (target);
				}
			}
		} 
    }

    public override void StartCommand (Enemy enemy)
    {
        base.StartCommand(enemy);

        _currentIndex = 0;
        if (commands.Count > 0)
        {
            EnemyCommand ec = commands[_currentIndex];
            if(ec.target == null)
            {
                ec.StartCommand(enemy);
            }
        }
    }

    /// <summary>
    /// Adds each child's estimate to estimatedDuration, which is not reset here. A strafe child
    /// reports a start before its own duration and a stop after it: with accumulated 10, a 1 s
    /// delay and then a 2 s strafe report a start at 11 and a stop at 13. Leaf names and times go
    /// into the shared static lists.
    /// </summary>
    public override float EstimateDuration (Enemy enemy, int pointOffset, float accumulatedDuration)
    {
        foreach(EnemyCommand ec in commands)
        {
			EnemyCommandStartShooting start = ec as EnemyCommandStartShooting;
			EnemyCommandStopShooting stop = ec as EnemyCommandStopShooting;
			EnemyCommandStrafeAndShoot strafe = ec as EnemyCommandStrafeAndShoot;

			if(start)
            {
				enemy.ShootingStartFound(accumulatedDuration + estimatedDuration);
			}
			if(strafe)
            {
				enemy.ShootingStartFound(accumulatedDuration + estimatedDuration);
			}
            var d = ec.EstimateDuration(enemy, pointOffset, accumulatedDuration + estimatedDuration);
			if((ec as EnemyCommandCustom) == null)
            {
                commandNames.Add(ec.ToString());
                estimatedTime.Add(d);
			}
            estimatedDuration += d;
			if(stop)
            {
				enemy.ShootingStopFound(accumulatedDuration + estimatedDuration);
			}
			if(strafe)
            {
				enemy.ShootingStopFound(accumulatedDuration + estimatedDuration);
			}
        }

        return estimatedDuration;
    }

    /// <summary>
    /// Returns null when other does not occur in this command's tree, and otherwise the path of
    /// names to it. For A containing B containing C, A.CanBeAddedTo(C) gives "A -&gt; B -&gt; C". A
    /// null other gives "".
    /// </summary>
    public string CanBeAddedTo(EnemyCommandCustom other)
    {
        if(other == null)
        {
            DDebug.LogError("ERROR: other is null", LogTags.PICK_UP);
            return "";
        }
        if(other.Equals(this))
        {
            return name;
        }

        foreach(var cmd in commands)
        {
            if(cmd is EnemyCommandCustom)
            {
                var result = (cmd as EnemyCommandCustom).CanBeAddedTo(other);
                if(result != null)
                {
                    return name + " -> " + result;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Deep copy: each child is cloned into a new list, so the clone's tree shares no command
    /// instances with the original.
    /// </summary>
    protected override EnemyCommand InitClone(EnemyCommand _other)
    {
        var other = _other as EnemyCommandCustom;

        other._commands = new List<EnemyCommand>(_commands.Count);
        foreach(var command in _commands)
        {
            other._commands.Add(command.Clone());
        }

        return other;
    }
}

/*
 * Keeps one command queue per terminal and, on each GameTimer tick, dequeues and executes the
 * front command of every non-empty queue, so all terminals advance together by one command per
 * tick. Reversing a terminal empties its queue and calls Reverse on each pending command in queue
 * order. Queuing or reversing needs the terminal to already have an entry in the map, because the
 * dictionary indexer throws for an unknown key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommandQueue: MonoBehaviour
{
	internal Dictionary<Cube.Terminal, Queue<Command>> _terminalCommandQueueMap = new Dictionary<Cube.Terminal, Queue<Command>>();

	public static CommandQueue Instance;

	private void Awake()
	{
		Instance = this;
	}

	private void OnEnable()
	{
		// Subscribing here and removing in OnDisable means a disabled queue stops executing
		// commands on ticks.
		GameTimer.Tick += ExecuteCommandTick;
	}

	private void OnDisable()
	{
		GameTimer.Tick -= ExecuteCommandTick;
	}

	public static void QueueCommand(Cube.Terminal terminal, Command commandToQueue)
	{
		Instance._QueueCommand(terminal, commandToQueue);
	}

	private void _QueueCommand(Cube.Terminal terminal, Command commandToQueue)
	{
		_terminalCommandQueueMap[terminal].Enqueue(commandToQueue);
	}

	private void ExecuteCommandTick()
	{
		foreach (Queue<Command> commandQueue in _terminalCommandQueueMap.Values)
		{
			if (commandQueue.Count > 0)
			{
				Command command = commandQueue.Dequeue();
				command.Execute();
			}
		}
	}

	public static void ReverseTerminalCommands(Cube.Terminal terminal)
	{
		Instance._ReverseTerminalCommands(terminal);
	}

	private void _ReverseTerminalCommands(Cube.Terminal terminal)
	{
		while (_terminalCommandQueueMap[terminal].Count > 0)
		{
			Command command = _terminalCommandQueueMap[terminal].Dequeue();
			// Pending commands are dequeued and reversed instead of executed.
			command.Reverse();
		}
	}
}

/*
 * Holds a command attribute together with the argument strings to pass to it.
 */
using UnityEngine;
using Theatre;

namespace CUDLR {
  internal struct QueuedCommand {
    public CommandAttribute command;
    public string[] args;
  }

}

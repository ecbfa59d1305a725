/*
 * Exception with a message, thrown when a lookup finds no record.
 */
using System;

public class NotFoundException : Exception {
  public NotFoundException (string message) : base (message) {
  }
}

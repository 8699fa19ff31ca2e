Placeholder for the trained TensorFlow model, which is not part of this project. The TensorFlow stand-in in stubs/ reads no model.

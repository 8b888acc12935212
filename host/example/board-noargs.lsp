(wire:sharp-board-prefix)
(wire:sharp-board-prefix-download)

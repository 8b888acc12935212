; the configuration palette: list the drawing's configurations, then choose B
(wire:sharp-dpz)
(wire:dpz-get-config)
!pick listConfig B
(wire:dpz-get-config)
